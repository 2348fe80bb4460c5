/*
 * Holds an employee's basic pay with HRA and MA allowances, each given both as a percentage and as
 * an amount.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Emp_Allowance_Details
    {
        public int ID { get; set; }
        public string EmpUniqueId { get; set; }
        public Nullable<decimal> Basicpay { get; set; }
        /// <summary>
        /// Both forms are stored; nothing here keeps them in step, e.g. HRAinPer 10 with Basicpay
        /// 20000 does not set HRAinAmt to 2000.
        /// </summary>
        public Nullable<decimal> HRAinPer { get; set; }
        public Nullable<decimal> HRAinAmt { get; set; }
        public Nullable<decimal> MAinPer { get; set; }
        public Nullable<decimal> MAinAmt { get; set; }
    }
}
