/*
 * Defines the Entity Framework context for the whole data model: one DbSet per table class, each a
 * queryable set whose tracked changes SaveChanges writes back. The public constructor opens the
 * connection string named RENDARENEntities; the protected one lets a derived context such as
 * CPSEntities reuse the same model under another connection name. Each class maps to a table of
 * its own name, because the pluralizing convention is removed when the model is built.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;

    public partial class RENDARENEntities : DbContext
    {
        /// <summary>
        /// The name= form makes EF require a RENDARENEntities entry in the config file and throw if
        /// it is missing, rather than creating a database by convention.
        /// </summary>
        public RENDARENEntities()
            : base("name=RENDARENEntities")
        {
        }

        /// <summary>
        /// Passes a name or connection string straight to DbContext; CPSEntities calls it with
        /// name=CPSEntities, so both contexts share this model and differ only in the database they
        /// open.
        /// </summary>
        protected RENDARENEntities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// EF calls this once per context type when it first builds the model and caches the
        /// result, so a change here applies to every later context of that type.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF would map class Donation to a table Donations and MinorGroupMaster
            // to MinorGroupMasters; with it, Donation maps to Donation.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }

        /// <summary>
        /// The sets are public and settable, so DbContext fills each one when the context is
        /// constructed. Set names are only access paths and need not match tables, e.g.
        /// db.StudentPhotoes queries the StudentPhoto table.
        /// </summary>
        public virtual DbSet<MinorGroupMaster> MinorGroupMasters { get; set; }
        public virtual DbSet<SubHeadMaster> SubHeadMasters { get; set; }
        /// <summary>
        /// Sets named the same as their entity type, such as A_U_Management or tbl_TC, still map to
        /// a table of the class name.
        /// </summary>
        public virtual DbSet<A_U_Management> A_U_Management { get; set; }
        public virtual DbSet<StudentRegistration> StudentRegistrations { get; set; }
        public virtual DbSet<StudentHistory> StudentHistories { get; set; }
        public virtual DbSet<StudentPhoto> StudentPhotoes { get; set; }
        public virtual DbSet<StudentImage> StudentImages { get; set; }
        public virtual DbSet<StudentFeePaymentDetail> StudentFeePaymentDetails { get; set; }
        public virtual DbSet<EnquiryForm> EnquiryForms { get; set; }
        public virtual DbSet<FeeMaster> FeeMasters { get; set; }
        public virtual DbSet<FeeCategoryMaster> FeeCategoryMasters { get; set; }
        public virtual DbSet<FinancialYear> FinancialYears { get; set; }
        public virtual DbSet<FinancialYearMaster> FinancialYearMasters { get; set; }
        public virtual DbSet<OfflineFeeDetailsTable> OfflineFeeDetailsTables { get; set; }
        public virtual DbSet<TblPaymentSM> TblPaymentSMS { get; set; }
        public virtual DbSet<Donation> Donations { get; set; }
        public virtual DbSet<tbl_TC> tbl_TC { get; set; }
        public virtual DbSet<tbl_Attendance> tbl_Attendance { get; set; }
        public virtual DbSet<ErrorTable> ErrorTables { get; set; }
        public virtual DbSet<QuestionMaster> QuestionMasters { get; set; }
        public virtual DbSet<OptionMaster> OptionMasters { get; set; }
        public virtual DbSet<ClassMaster> ClassMasters { get; set; }
        public virtual DbSet<SubjectMaster> SubjectMasters { get; set; }
        public virtual DbSet<ChapterMaster> ChapterMasters { get; set; }
        public virtual DbSet<RoleMaster> RoleMasters { get; set; }
        public virtual DbSet<FacultyMaster> FacultyMasters { get; set; }
        public virtual DbSet<Acceptorreject> Acceptorrejects { get; set; }
        public virtual DbSet<DesignationMaster> DesignationMasters { get; set; }
        public virtual DbSet<Emp_BasicInformation_Details> Emp_BasicInformation_Details { get; set; }
        public virtual DbSet<vol_BasicInformation_Details> vol_BasicInformation_Details { get; set; }
        public virtual DbSet<Emp_Job_Details> Emp_Job_Details { get; set; }
        public virtual DbSet<Emp_Bank_Details> Emp_Bank_Details { get; set; }
        public virtual DbSet<Emp_Allowance_Details> Emp_Allowance_Details { get; set; }
        public virtual DbSet<Emp_Deduction_Details> Emp_Deduction_Details { get; set; }
        public virtual DbSet<SalaryIncrement> SalaryIncrements { get; set; }
        public virtual DbSet<V_Workflow_History_Payment_Master> V_Workflow_History_Payment_Master { get; set; }
        public virtual DbSet<Bonus_Table> Bonus_Table { get; set; }
        /// <summary>
        /// Biometrics is the set BiometricsRepository queries and adds to through CPSEntities.
        /// </summary>
        public virtual DbSet<Biometric> Biometrics { get; set; }
        public virtual DbSet<InOutData> InOutDatas { get; set; }
        public virtual DbSet<AttendanceMst> AttendanceMsts { get; set; }
        /// <summary>
        /// Receipt, payment and contra entries each have one set for the credit side and one for
        /// the debit side.
        /// </summary>
        public virtual DbSet<ReceiptCreditDetail> ReceiptCreditDetails { get; set; }
        public virtual DbSet<ReceiptDebitDetail> ReceiptDebitDetails { get; set; }
        public virtual DbSet<PaymentCreditDetail> PaymentCreditDetails { get; set; }
        public virtual DbSet<PaymentDebitDetail> PaymentDebitDetails { get; set; }
        public virtual DbSet<ContraEntryCreditDetail> ContraEntryCreditDetails { get; set; }
        public virtual DbSet<ContraEntryDebitDetail> ContraEntryDebitDetails { get; set; }
        public virtual DbSet<tbl_AllReceiptsAndPayments> tbl_AllReceiptsAndPayments { get; set; }
        public virtual DbSet<tbl_OBCB> tbl_OBCB { get; set; }
        public virtual DbSet<tbl_RecPayEditDetails> tbl_RecPayEditDetails { get; set; }
        public virtual DbSet<DepreciationOfAsset> DepreciationOfAssets { get; set; }
        public virtual DbSet<DocumentUpload> DocumentUploads { get; set; }
        public virtual DbSet<tbl_UploadGalleryImages> tbl_UploadGalleryImages { get; set; }
        public virtual DbSet<tbl_Emp_reg_img> tbl_Emp_reg_img { get; set; }
        public virtual DbSet<tbl_vol_reg_img> tbl_vol_reg_img { get; set; }
        public virtual DbSet<paymentfolderdetail> paymentfolderdetails { get; set; }
        public virtual DbSet<recieptfolderdetail> recieptfolderdetails { get; set; }
        public virtual DbSet<contrafolderdetail> contrafolderdetails { get; set; }
    }
}
