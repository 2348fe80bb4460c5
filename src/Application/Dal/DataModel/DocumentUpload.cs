/*
 * Maps a row that carries only its numeric key, Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class DocumentUpload
    {
        public int Id { get; set; }
    }
}
