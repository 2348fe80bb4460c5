/*
 * Stores fingerprint enrollment records and turns each punch into attendance data, through one
 * Entity Framework context held for the controller's lifetime. A punch first fills the next empty
 * slot of the latest InOutData row when that row is dated today. Then, depending on the exact
 * shift string, it either opens a new AttendanceMst and InOutData row or records a break-out, a
 * break-in or, between 19:00 and 21:59, a last-out on the existing AttendanceMst. The private
 * helpers read DateTime.Now and compare it with fixed clock times (09:45, 11:00, 19:00/19:30,
 * 21:00), returning the differences as text. Every change a punch makes is written by a single
 * SaveChanges at the end.
 */
using Application.Dal.DataModel;
using Application.Helpers;
using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Application.Bal.Biometrics;
using static Application.Helpers.BiometricsHelpers;
using System.Data.Entity;
using static Application.Bal.Biometrics.BiometricsRepository;

namespace Application.Api.App.shared.Biometrics
{
    public class BiometricsController : ApiController
    {
        /// <summary>
        /// Shared by both actions; entities read and modified in PostPunchData stay tracked here
        /// until the single SaveChanges, and Dispose releases it.
        /// </summary>
        private CPSEntities db = new CPSEntities();

        /// <summary>
        /// Request body of PostPunchData. VerificationDate is compared with DateTime.Today by
        /// equality, so it must carry no time part to count as today; Shift is matched exactly
        /// against "First Shift" or "Second Shift".
        /// </summary>
        public class PunchDetails
        {
            public string UserID { get; set; }
            public DateTime VerificationDate { get; set; }
            public string Shift { get; set; }
        }

        #region /api/Biometrics

        /// <summary>
        /// Enrolls a user's two templates: an invalid model yields 400 with the model state,
        /// otherwise 201 is returned with a DefaultApi route to the id and the posted body echoed.
        /// </summary>
        public IHttpActionResult PostBiometricsAuthentication(BiometricsHelpers.BiometricDetails biometrics)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // LastUpdate starts at today's midnight; PostPunchData sets it to today again whenever
            // it opens a new day for this user.
            Dal.DataModel.Biometric bio = new Dal.DataModel.Biometric
            {
                ID=biometrics.ID,
                UserID = biometrics.UserID,
                UserName = biometrics.UserName,
                TemplateOne = biometrics.Templateone,
                TemplateTwo = biometrics.Templatetwo,
                Shift = biometrics.Shift,
                LastUpdate=DateTime.Today
            };
            // Persistence here goes through the repository, not through this controller's db
            // field.
            BiometricsRepository.saveBiometrics(bio);
            return CreatedAtRoute("DefaultApi", new { id = biometrics.ID }, biometrics);
        }

        #endregion

        #region /api/Biometrics

        /// <summary>
        /// 
        /// {
        ///   "UserID": "EMP-00001",
        ///   "VerificationDate": "2019-12-16",
        ///   "Shift": "First Shift"
        /// }
        /// </summary>
        public IHttpActionResult PostPunchData(PunchDetails punch)
        {

            // Read once so every day comparison below uses the client-supplied date, while all
            // recorded times come from the server clock.
            var verdate = punch.VerificationDate;
            // With no enrollment row for this UserID the loop never runs, nothing changes and the
            // call still returns 200.
            var dbuserdetails = db.Biometrics.Where(c => c.UserID == punch.UserID).ToList();
            // Each pass repeats the whole punch logic, so all steps run once per matching
            // enrollment row.
            foreach (var item in dbuserdetails)
            {
                //checking for add in old punching days to inout table
                // when the first user is not updated
                var inout = db.InOutDatas.Where(c => c.EmpId == punch.UserID).OrderByDescending(C => C.Id).FirstOrDefault();
                // No row, or a row from an earlier day, skips slot filling; that is the case on
                // the first punch of a day, before the new row below is added.
                if (inout != null && inout.LastUpdate >= DateTime.Today) // only today's row takes today's punches
                {
                    // Slots fill strictly in the order OutOne, InTwo, OutTwo, InThree, OutThree,
                    // one per punch; once all five are set, further punches change nothing here.
                    // Example: the second punch of a day sets OutOne, the third sets InTwo.
                    if (inout.OutOne == null) // updating latest outone values when add null
                    {
                        // Re-queries the same latest row; the context returns the instance it
                        // already tracks, so this edits inout itself.
                        var latestinout = db.InOutDatas.Where(c => c.EmpId == punch.UserID).OrderByDescending(C => C.Id).FirstOrDefault();
                        latestinout.OutOne = DateTime.Now.ToString("HH:mm");
                        db.Entry(latestinout).State = EntityState.Modified;
                    }
                    else if (inout.InTwo == null)
                    {
                        var latestinout1 = db.InOutDatas.Where(c => c.EmpId == punch.UserID).OrderByDescending(C => C.Id).FirstOrDefault();
                        latestinout1.InTwo = DateTime.Now.ToString("HH:mm");
                        db.Entry(latestinout1).State = EntityState.Modified;
                    }
                    else if (inout.OutTwo == null)
                    {
                        var latestinout2 = db.InOutDatas.Where(c => c.EmpId == punch.UserID).OrderByDescending(C => C.Id).FirstOrDefault();
                        latestinout2.OutTwo = DateTime.Now.ToString("HH:mm");
                        db.Entry(latestinout2).State = EntityState.Modified;
                    }
                    else if (inout.InThree == null)
                    {
                        var latestinout3 = db.InOutDatas.Where(c => c.EmpId == punch.UserID).OrderByDescending(C => C.Id).FirstOrDefault();
                        latestinout3.InThree = DateTime.Now.ToString("HH:mm");
                        db.Entry(latestinout3).State = EntityState.Modified;
                    }
                    else if (inout.OutThree == null)
                    {
                        var latestinout4 = db.InOutDatas.Where(c => c.EmpId == punch.UserID).OrderByDescending(C => C.Id).FirstOrDefault();
                        latestinout4.OutThree = DateTime.Now.ToString("HH:mm");
                        db.Entry(latestinout4).State = EntityState.Modified;
                    }
                }

                // Any other shift value only runs the slot filling above.
                if (punch.Shift == "First Shift") // if first shift users
                {
                    // Any date other than today always takes this path and creates rows dated
                    // today, not on the supplied date.
                    if (verdate != DateTime.Today || !db.AttendanceMsts.Any(c => c.EmpId == punch.UserID && c.PunchDate == verdate)) //  checking purpose if prper user  firstset punch
                    {
                        // FirstIn is server time as HH:mm; EarlyIn and LateIn are measured against
                        // 09:45, so a 09:30 punch gives EarlyIn 00:15 and LateIn 00:00.
                        AttendanceMst att = new AttendanceMst()
                        {
                            EmpId= item.UserID,
                            EmpName=item.UserName,
                            PunchDate= DateTime.Today,
                            FirstIn = DateTime.Now.ToString("HH:mm"),
                            EarlyIn = GetEarlyIn(), //late-9   9-9;  9-late
                            LateIn = GetLateIn(),

                        };
                        db.AttendanceMsts.Add(att);

                        // Starts the day's in/out row with InOne; its LastUpdate of now lets the
                        // next punch today pass the date check above and fill OutOne.
                        InOutData inout1 = new InOutData
                        {
                            EmpId = item.UserID,
                            EmpName=item.UserName,
                            InOne=DateTime.Now.ToString("HH:mm"),
                            LastUpdate=DateTime.Now
                        };
                        db.InOutDatas.Add(inout1);


                        // The loop only runs when a row with this UserID exists, so FirstOrDefault
                        // finds one here.
                        var biometric = db.Biometrics.Where(c => c.UserID == punch.UserID).FirstOrDefault();
                        biometric.LastUpdate = DateTime.Today;
                        db.Entry(biometric).State = EntityState.Modified;
                    }
                    else if (verdate == System.DateTime.Today) // updating last out and early out etc..
                    {
                        // The day-opening condition above guarantees a row exists for this user
                        // and date when this branch runs.
                        var attnMst = db.AttendanceMsts.Where(c => c.EmpId == punch.UserID && c.PunchDate == verdate).FirstOrDefault();
                        // Breaks come before a last-out: the punch after day opening sets
                        // BreakOut, the next sets BreakIn, and only later punches reach the
                        // last-out branch. Trace: in at 09:30, BreakOut 13:00, BreakIn 13:50,
                        // LastOut 19:40.
                        if (attnMst.BreakOut == null || attnMst.BreakIn == null)
                        {
                            // Same tracked entity as attnMst, so edits through either reference
                            // are one change.
                            var latestmst = db.AttendanceMsts.Where(c => c.EmpId == punch.UserID && c.PunchDate == verdate).FirstOrDefault();
                            if (latestmst.BreakOut == null) //breakOut
                            {
                                latestmst.BreakOut = DateTime.Now.ToString("HH:mm");
                                db.Entry(latestmst).State = EntityState.Modified;
                            }
                            else  // BreakIn
                            {
                                latestmst.BreakIn = DateTime.Now.ToString("HH:mm");
                                // TotalBreak comes back as TimeSpan text such as 00:50:00, the
                                // three-part form GetExtraTime splits on colons.
                                latestmst.TotalBreak = GetTotalBreakHrs(latestmst.BreakOut, latestmst.BreakIn);
                                latestmst.ExtraBreak = GetExtraTime(latestmst.TotalBreak);
                                db.Entry(latestmst).State = EntityState.Modified;
                            }
                        }
                        else if (DateTime.Now.TimeOfDay.Hours >= 19 && DateTime.Now.TimeOfDay.Hours < 22) // lastout
                        {
                            // Reached only between 19:00 and 21:59 server time; outside that
                            // window, after both breaks, no field changes though the row is still
                            // marked modified below. A later punch inside the window overwrites
                            // LastOut and its derived values.
                            attnMst.LastOut = DateTime.Now.ToString("HH:mm");
                            attnMst.EarlyOut = GetEarlyouttime(); //late-19  19-19;  19-late
                            attnMst.LateOut = GetLateOuttime();
                            // GrossHours is LastOut minus FirstIn, e.g. 09:30 to 19:40 gives
                            // 10:10:00.
                            attnMst.GrossHours = GetGrossHrs(attnMst.FirstIn, attnMst.LastOut);
                        }
                        db.Entry(attnMst).State = EntityState.Modified;
                    }
                }
                else if (punch.Shift == "Second Shift")
                {
                    // Same day-opening rule as the first shift, but arrival is measured against
                    // 11:00 by the Second helpers.
                    if (verdate != DateTime.Today || !db.AttendanceMsts.Any(c => c.EmpId == punch.UserID && c.PunchDate == verdate)) //  checking purpose if prper user  firstset punch
                    {
                        AttendanceMst att = new AttendanceMst()
                        {
                            EmpId = item.UserID,
                            EmpName = item.UserName,
                            PunchDate = DateTime.Today,
                            FirstIn = DateTime.Now.ToString("HH:mm"),
                            EarlyIn = GetSecondEarlyIn(),//11 -late 11-11  11-late
                            LateIn = GetSecondLateIn(),
                        };
                        db.AttendanceMsts.Add(att);
                        InOutData inout1 = new InOutData
                        {
                            EmpId = item.UserID,
                            EmpName = item.UserName,
                            InOne = DateTime.Now.ToString("HH:mm"),
                            LastUpdate = DateTime.Now
                        };
                        db.InOutDatas.Add(inout1);

                        var biometric = db.Biometrics.Where(c => c.UserID == punch.UserID).FirstOrDefault();
                        biometric.LastUpdate = DateTime.Today;
                        db.Entry(biometric).State = EntityState.Modified;
                    }
                    else if (verdate == System.DateTime.Today) // updating last out and early out etc..
                    {
                        var attnMst = db.AttendanceMsts.Where(c => c.EmpId == punch.UserID && c.PunchDate == verdate).FirstOrDefault();
                        // Break handling is identical to the first shift; only the arrival and
                        // last-out helpers differ.
                        if (attnMst.BreakOut == null || attnMst.BreakIn == null) //breakout and breakin
                        {
                            var latestmst = db.AttendanceMsts.Where(c => c.EmpId == punch.UserID && c.PunchDate == verdate).FirstOrDefault();
                            if (latestmst.BreakOut == null)//breakout
                            {
                                latestmst.BreakOut = DateTime.Now.ToString("HH:mm");
                                db.Entry(latestmst).State = EntityState.Modified;
                            }
                            else// breakin
                            {
                                latestmst.BreakIn = DateTime.Now.ToString("HH:mm");
                                latestmst.TotalBreak = GetTotalBreakHrs(latestmst.BreakOut, latestmst.BreakIn);
                                latestmst.ExtraBreak = GetExtraTime(latestmst.TotalBreak);
                                db.Entry(latestmst).State = EntityState.Modified;
                            }
                        }
                        else if (DateTime.Now.TimeOfDay.Hours >= 19 && DateTime.Now.TimeOfDay.Hours < 22)  // lastout
                        {
                            // Same 19:00–21:59 window as the first shift, while early and late out
                            // are measured against 21:00.
                            attnMst.LastOut = DateTime.Now.ToString("HH:mm");
                            attnMst.EarlyOut = GetSecondEarlyouttime();//late-21 21-21;  21-late
                            attnMst.LateOut = GetSecondLateOuttime();
                            attnMst.GrossHours = GetGrossHrs(attnMst.FirstIn, attnMst.LastOut);
                        }
                        db.Entry(attnMst).State = EntityState.Modified;
                    }
                }
            }
            // All additions and modifications from the loop go out in one SaveChanges; an
            // exception is rethrown, so the client gets an error instead of 200.
            try
            {
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            return Ok();
        }

        /// <summary>
        /// Late out against 21:00, called only between 19:00 and 21:59: at 21:xx with a nonzero
        /// minute the result is 00:MM, so 21:15 gives 00:15; before 21:00 with a nonzero minute it
        /// is 00:00; on the hour it stays an empty string.
        /// </summary>
        private string GetSecondLateOuttime()
        {
            string lateOut = string.Empty;

            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            if (CHH >= 21 && CMM > 0)
            {
                LHH = CHH;
                LMM = CMM;


                int LH = LHH;
                int LM = LMM;

                int ToutHrs = 21 - LH;
                int ToutMin = LM;
                lateOut = GetActualValue(ToutHrs) + ":" + GetActualValue(ToutMin);
            }
            else if (CHH < 21 && CMM > 0)
            {
                lateOut = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            return lateOut;
        }

        /// <summary>
        /// Parses two HH:mm strings written by this controller and returns their difference as
        /// TimeSpan text hh:mm:ss; a lastOut earlier than firstIn yields a value with a leading
        /// minus.
        /// </summary>
        private string GetGrossHrs(string firstIn, string lastOut)
        {
            string GrossHrs = string.Empty;

            string[] firstpart = firstIn.Split(':');
            int Part1HH = Convert.ToInt32(firstpart[0]);
            int Part1MM = Convert.ToInt32(firstpart[1]);

            string[] Lastpart = lastOut.Split(':');
            int Part2HH = Convert.ToInt32(Lastpart[0]);
            int Part2MM = Convert.ToInt32(Lastpart[1]);

            TimeSpan timeone = new TimeSpan(Part1HH, Part1MM, 0);
            TimeSpan timetwo = new TimeSpan(Part2HH, Part2MM, 0);
            TimeSpan newtimetwo = timetwo - timeone;
            GrossHrs = Convert.ToString(newtimetwo);
            return GrossHrs;
        }

        /// <summary>
        /// Time left until 21:00 when called before 21:00: with a nonzero minute the hours are 20
        /// minus the hour and the minutes 60 minus the minute, so 19:40 gives 01:20 and 20:00 gives
        /// 01:00; at 21:xx the result is an empty string.
        /// </summary>
        private string GetSecondEarlyouttime()
        {
            string earlyOut = string.Empty;
            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            int ToutHrs = 0;
            if (CHH < 21)
            {

                LHH = CHH;
                LMM = CMM;


                int LH = LHH;
                int LM = LMM;
                if (LM > 0)
                {
                    ToutHrs = 20 - LH;
                }
                else
                {
                    ToutHrs = 21 - LH;
                }
                // (60 - minute) % 60 turns minute 0 into 0 rather than 60, which pairs with the 21
                // - hour branch above.
                int ToutMin = Gettoutmin(LM, 60) % 60;
                earlyOut = GetActualValue(ToutHrs) + ":" + GetActualValue(ToutMin);
            }
            return earlyOut;
        }

        /// <summary>
        /// Minutes from now until 09:45, split into zero-padded hours and minutes: 08:30 is 510
        /// minutes against 585, leaving 75, so 01:15. Exactly 09:45 gives 00:00 through this
        /// branch, and any later time gives 00:00 too.
        /// </summary>
        private string GetEarlyIn()
        {
            string earlyIn = string.Empty;
            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            if (CHH * 60 + CMM <= 9 * 60 + 45)//checking purpose
            {
                LHH = CHH;
                LMM = CMM;//9-9beaocuse of 45min system 7 hrs. job 
                int LH = LHH;
                int LM = LMM;
                int ToutHrs = (9 * 60 + 45 - (LH * 60 + LM)) / 60;
                int ToutMin = (9 * 60 + 45 - (LH * 60 + LM)) % 60;
                earlyIn = GetActualValue(ToutHrs) + ":" + GetActualValue(ToutMin);
            }
            else if (CHH * 60 + CMM > 9 * 60 + 45)
            {
                earlyIn = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            return earlyIn;
        }
        /// <summary>
        /// Minutes past 09:45, e.g. 10:05 is 605 - 585 = 20, giving 00:20; before 09:45 it is
        /// 00:00. Together with GetEarlyIn exactly one is nonzero, except at 09:45 when both are
        /// 00:00.
        /// </summary>
        private string GetLateIn()
        {
            string lateIn = string.Empty;

            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            if (CHH * 60 + CMM >= 9 * 60 + 45)
            {
                LHH = CHH;
                LMM = CMM;


                int LH = LHH;
                int LM = LMM;

                int linHrs = (LH * 60 + LM - (9 * 60 + 45)) / 60;
                int linMin = (LH * 60 + LM - (9 * 60 + 45)) % 60;
                lateIn = GetActualValue(linHrs) + ":" + GetActualValue(linMin);
            }
            else if (CHH * 60 + CMM < 9 * 60 + 45)
            {
                lateIn = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            return lateIn;
        }
        /// <summary>
        /// Pads numbers below 10 with one leading zero, so 7 gives 07 and 15 stays 15.
        /// </summary>
        private string GetActualValue(int number)
        {
            string value = "00";
            if (number < 10)
            {
                value = "0" + number.ToString();
            }
            else
            {
                value = Convert.ToString(number);
            }
            return value;
        }

        /// <summary>
        /// Same parsing and subtraction as GetGrossHrs, applied to BreakOut and BreakIn: 13:00 to
        /// 13:50 gives 00:50:00.
        /// </summary>
        private string GetTotalBreakHrs(string breakOut, string breakIn)
        {
            string BreakHrs = string.Empty;

            string[] firstpart = breakOut.Split(':');
            int Part1HH = Convert.ToInt32(firstpart[0]);
            int Part1MM = Convert.ToInt32(firstpart[1]);

            string[] Lastpart = breakIn.Split(':');
            int Part2HH = Convert.ToInt32(Lastpart[0]);
            int Part2MM = Convert.ToInt32(Lastpart[1]);

            TimeSpan timeone = new TimeSpan(Part1HH, Part1MM, 0);
            TimeSpan timetwo = new TimeSpan(Part2HH, Part2MM, 0);
            TimeSpan newtimetwo = timetwo - timeone;
            BreakHrs = Convert.ToString(newtimetwo);
            return BreakHrs;

        }

        /// <summary>
        /// Expects the hh:mm:ss text from GetTotalBreakHrs; breaks up to 45 minutes give 00:00,
        /// longer ones give the excess as unpadded H:M. Example: 01:10:00 is 70 minutes, 25 over,
        /// so 0:25.
        /// </summary>
        private string GetExtraTime(string totalBreak)
        {
            string extraBreak = string.Empty;
            string[] firstpart = totalBreak.Split(':');
            int Part1HH = Convert.ToInt32(firstpart[0]);
            int Part1MM = Convert.ToInt32(firstpart[1]);
            int Part1SS = Convert.ToInt32(firstpart[2]);
            int diffmin = Part1HH * 60 + Part1MM;
            if (diffmin <= 45)
            {
                extraBreak = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            else if (diffmin > 45)
            {
                int rawdiffmin = diffmin - 45;
                extraBreak = (rawdiffmin / 60).ToString() + ":" + (rawdiffmin % 60).ToString();
            }
            return extraBreak;
        }

        /// <summary>
        /// Absolute difference of the two values, e.g. (20, 60) gives 40 and (45, 30) gives 15.
        /// </summary>
        private int Gettoutmin(int outputmin, int v)
        {
            int toutpmin = 0;
            if (outputmin > v)
            {
                toutpmin = outputmin - v;
            }
            else if (outputmin < v)
            {
                toutpmin = v - outputmin;
            }
            else if (outputmin == v)
            {
                toutpmin = 0;
            }
            return toutpmin;
        }

        /// <summary>
        /// Time left until 11:00, computed like GetSecondEarlyouttime: 10:20 gives 00:40 and 09:00
        /// gives 02:00. At 11:00 or later with a nonzero minute it is 00:00, but any time on the
        /// hour from 11:00 on gives an empty string.
        /// </summary>
        private string GetSecondEarlyIn()
        {
            string earlyIn = string.Empty;
            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            if (CHH < 11)//checking purpose
            {
                LHH = CHH;
                LMM = CMM;//11-11beaocuse of 60min system 6 hrs. job 
                int LH = LHH;
                int LM = LMM;

                int ToutHrs = 0;
                if (LM > 0)
                {
                    ToutHrs = 10 - LH;
                }
                else
                {
                    ToutHrs = 11 - LH;
                }
                int ToutMin = Gettoutmin(LM, 60) % 60;
                earlyIn = GetActualValue(ToutHrs) + ":" + GetActualValue(ToutMin);
            }
            else if (CHH >= 11 && CMM > 0)
            {
                earlyIn = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            return earlyIn;
        }
        /// <summary>
        /// Time past 11:00 as the hour minus 11 and the raw minute: 12:15 gives 01:15. Before 11:00
        /// with a nonzero minute it is 00:00; any time on the hour gives an empty string.
        /// </summary>
        private string GetSecondLateIn()
        {
            string lateIn = string.Empty;

            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            if (CHH >= 11 && CMM > 0)
            {
                LHH = CHH;
                LMM = CMM;//11-11beaocuse of 60min system 6 hrs. job 


                int LH = LHH;
                int LM = LMM;

                int linHrs = LH - 11;
                int linMin = LM;
                lateIn = GetActualValue(linHrs) + ":" + GetActualValue(linMin);
            }
            else if (CHH <= 11 && CMM > 0)
            {
                lateIn = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            return lateIn;
        }
        /// <summary>
        /// Reached only between 19:00 and 21:59: from 19:00 to 19:30 the hours are 19 minus the
        /// hour and the minutes the unpadded distance from 30, so 19:10 gives 00:20 and 19:25 gives
        /// 00:5; 19:31 to 19:59 gives 00:00; any 20:xx or 21:xx time gives an empty string.
        /// </summary>
        private string GetEarlyouttime()
        {
            string earlyOut = string.Empty;
            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            if (CHH <= 19 && CMM <= 30)//checking purpose
            {
                LHH = CHH;
                LMM = CMM;//19-19beaocuse of 30 min min 9hrs so  18.30 -6 pm
                int LH = LHH;
                int LM = LMM;
                int ToutHrs = 19 - LH;
                int ToutMin = Gettoutmin(LM, 30);
                earlyOut = GetActualValue(ToutHrs) + ":" + ToutMin.ToString();
            }
            else if (CHH <= 19 && CMM > 30)
            {
                earlyOut = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            return earlyOut;
        }
        /// <summary>
        /// With a minute of 30 or more, counts from 19:30: 19:45 gives 00:15 and 20:50 gives 01:20.
        /// For hour 20 or later with a minute below 30, counts from 20 and adds 30 minutes, so
        /// 20:10 gives 0:40; 19:00 to 19:29 gives 00:00.
        /// </summary>
        private string GetLateOuttime()
        {
            string lateOut = string.Empty;

            int LHH = 0; int LMM = 0;
            var CHH = DateTime.Now.TimeOfDay.Hours;
            var CMM = DateTime.Now.TimeOfDay.Minutes;
            if (CHH >= 19 && CMM >= 30)
            {
                LHH = CHH;
                LMM = CMM;//19-19beaocuse of 30 min min 9hrs so 18.30 -6 pm


                int LH = LHH;
                int LM = LMM;

                int ToutHrs = LH - 19;
                int ToutMin = Gettoutmin(LM, 30);
                lateOut = GetActualValue(ToutHrs) + ":" + ToutMin.ToString();
            }
            else if (CHH >= 20 && CMM < 30)
            {
                LHH = CHH;
                LMM = CMM;//19-19beaocuse of 30min mini 9 hrs. job 


                var LH = LHH;
                var LM = LMM;

                var ToutHrs = LH - 20;
                var ToutMin = LM + 30;
                lateOut = ToutHrs.ToString() + ":" + ToutMin.ToString();
            }
            else
            {
                lateOut = "0" + 0.ToString() + ":0" + 0.ToString();
            }
            return lateOut;
        }

        /// <summary>
        /// Releases the context when the controller is disposed with disposing set to true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

    }
}
