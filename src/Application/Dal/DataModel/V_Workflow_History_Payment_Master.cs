/*
 * Row keyed by PaymentID through [Key], since that name is not Id. It carries an employee id and
 * an optional gross amount.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class V_Workflow_History_Payment_Master
    {
        [Key]
        public int PaymentID { get; set; }
        public string EmpId { get; set; }
        public Nullable<decimal> GrossAmount { get; set; }
    }
}
