/*
 * Stores an error message as text under a numeric Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class ErrorTable
    {
        public int Id { get; set; }
        public string Error { get; set; }
    }
}
