/*
 * Stores two fingerprint templates per user as strings, with shift and last update time.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Biometric
    {
        public int ID { get; set; }
        /// <summary>
        /// UserID is text and is what BiometricsRepository matches on, not the key ID.
        /// </summary>
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string TemplateOne { get; set; }
        public string TemplateTwo { get; set; }
        public string Shift { get; set; }
        public Nullable<System.DateTime> LastUpdate { get; set; }
    }
}
