/*
 * Holds an employee's personal record: identity numbers, contact data, address, coded personal
 * attributes and a bloblink string, keyed by ID with EmpUniqueId as the text that other employee
 * tables also carry.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Emp_BasicInformation_Details
    {
        public int ID { get; set; }
        public string EmpUniqueId { get; set; }
        public string EmpName { get; set; }
        public Nullable<System.DateTime> DateofBirth { get; set; }
        public string Address { get; set; }
        public Nullable<int> Pincode { get; set; }
        /// <summary>
        /// GenderType, MaritalStatus and Religion are nullable ints; their codes are not defined in
        /// this class.
        /// </summary>
        public Nullable<int> GenderType { get; set; }
        public string IdentificationMarkOne { get; set; }
        public string IdentificationMarkTwo { get; set; }
        public Nullable<int> MaritalStatus { get; set; }
        public Nullable<int> Religion { get; set; }
        public string Qualification { get; set; }
        public string District { get; set; }
        public string Town { get; set; }
        public string EmployeeNumber { get; set; }
        /// <summary>
        /// MobileNumber, PANnum and AadharNumber are text, so their format is not checked by the
        /// type.
        /// </summary>
        public string MobileNumber { get; set; }
        public string PANnum { get; set; }
        public string AadharNumber { get; set; }
        public string Caste { get; set; }
        public string BloodGroup { get; set; }
        /// <summary>
        /// ActiveStatus is nullable, so null differs from both true and false.
        /// </summary>
        public Nullable<bool> ActiveStatus { get; set; }
        public string MinorGroupCode { get; set; }
        public string bloblink { get; set; }
    }
}
