/*
 * Captures an admission enquiry: student and parent details, current school, enquiry, test and
 * interview dates, fee deadline, issuer, image and remarks for each interview stage. Every date
 * here is kept as a string, so EF does no date conversion and sorting by them is by text.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class EnquiryForm
    {
        /// <summary>
        /// [Key] marks EFId, which EF's Id or EnquiryFormId convention would not pick up.
        /// </summary>
        [Key]
        public int EFId { get; set; }
        public string SLNum { get; set; }
        public string StudentName { get; set; }
        public string AadhaarNum { get; set; }
        public string ApplicantName { get; set; }
        public string ApplicationReceiptNum { get; set; }
        /// <summary>
        /// ApplyingClass and ClassApplying are separate columns; setting one leaves the other
        /// unchanged.
        /// </summary>
        public string ApplyingClass { get; set; }
        public string ClassApplying { get; set; }
        public string FName { get; set; }
        public string MName { get; set; }
        public string FOccupation { get; set; }
        public string MOccupation { get; set; }
        public string FEmail { get; set; }
        public string MEmail { get; set; }
        public string FmobileNum { get; set; }
        public string MMobileNum { get; set; }
        public string Landline { get; set; }
        public string HouseAddress { get; set; }
        /// <summary>
        /// Bording and DayBoarder are both free text; no rule here makes them exclusive.
        /// </summary>
        public string Bording { get; set; }
        public string DayBoarder { get; set; }
        public string CurrentSchool { get; set; }
        public string Comments { get; set; }
        public string DateofEnquiry { get; set; }
        /// <summary>
        /// As text, dates compare as strings, e.g. 10/05 sorts before 9/05.
        /// </summary>
        public string DateofENtranceTest { get; set; }
        public string DOB { get; set; }
        public string DateofPInterviewSone { get; set; }
        public string DateofPInterviewStwo { get; set; }
        public string LastDateforFeePayment { get; set; }
        public string IssuedBy { get; set; }
        /// <summary>
        /// Img holds text, not a byte array.
        /// </summary>
        public string Img { get; set; }
        public string Remarks { get; set; }
        public string RemarksIVSone { get; set; }
        public string RemarksIVStwo { get; set; }
        public string RemarksIVSthree { get; set; }
        public string UDICE { get; set; }
    }
}
