/*
 * Inserts or updates a user's fingerprint record in the CPSEntities database, matching on UserID.
 */
using System.Linq;
using Application.Dal.DataModel;

namespace Application.Bal.Biometrics
{
    public class BiometricsRepository
    {
        /// <summary>
        /// Stores the user's fingerprint templates, or updates the row the user already has.
        /// </summary>
        public static void saveBiometrics(Biometric bio)
        {
            using (var db = new CPSEntities())
            {
                // Matches on UserID alone; if several rows share it, only the first one found is
                // updated.
                var stored = db.Biometrics.FirstOrDefault(c => c.UserID == bio.UserID);
                if (stored == null)
                {
                    // For a new user, the passed entity itself is added and saved.
                    db.Biometrics.Add(bio);
                }
                else
                {
                    // For an existing row, every field but ID and UserID is copied over, so nulls
                    // in bio overwrite stored values.
                    stored.UserName = bio.UserName;
                    stored.TemplateOne = bio.TemplateOne;
                    stored.TemplateTwo = bio.TemplateTwo;
                    stored.Shift = bio.Shift;
                    stored.LastUpdate = bio.LastUpdate;
                }
                // One SaveChanges commits either the insert or the update.
                db.SaveChanges();
            }
        }
    }
}
