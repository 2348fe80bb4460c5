/*
 * Serves question records over Web API: it lists them with class, subject and chapter names looked
 * up by id, returns a chapter's questions either as raw entities or with their options, updates
 * one, bulk-inserts questions with four options each, and deletes by id. All actions share one
 * context that is created per controller instance and disposed with the controller. Insertion
 * saves each question before its options so that the generated question id can be used as their
 * link.
 */
namespace Application.Api.Controllers
{
    using Application.Bal.ViewModels;
    using Application.Dal.DataModel;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Description;

    public class QuestionMastersController : ApiController
    {
        /// <summary>
        /// One context per controller instance: every action reads and writes through it, and
        /// Dispose releases it.
        /// </summary>
        private CPSEntities db = new CPSEntities();

        // GET: api/QuestionMasters
        public IQueryable<QuestionViewModel> GetQuestionMasters()
        {
            try
            {
                // Loads every question into memory first, so the Select below runs as LINQ to
                // Objects, and each of the three name lookups is a separate database query per
                // row.
                var result = db.QuestionMasters.ToList();

                // FirstOrDefault leaves Class null when no class row matches the stored id, and
                // the same holds for Subject and Chapter.
                var final = result.Select(q => new QuestionViewModel
                {
                    ID = q.Id,
                    Class = (from d in db.ClassMasters where d.Id == q.Class select d.Class).FirstOrDefault(),
                    Subject = (from s in db.SubjectMasters where s.Id == q.Subject select s.Subject).FirstOrDefault(),
                    Chapter = (from c in db.ChapterMasters where c.Id == q.Chapter select c.ChapterName).FirstOrDefault(),
                    Question = q.Question,
                    Answer = q.Answer,
                }).ToList().AsQueryable();
                // AsQueryable wraps the in-memory list, so any further query composition by a
                // caller does not reach the database.
                return final;
            }
            catch ( Exception ex)
            {
                throw ex;
            }
        }

        public IHttpActionResult GetQuestions(int id)
        {
            // Returns the questions of chapter id with their options; a chapter with no questions
            // yields an empty list with Ok.
            var questions = db.QuestionMasters.Where(c => c.Chapter == id).ToList();
            // Options are the OptionMasters rows whose Question column holds this question's id,
            // the link written by PostQuestionMaster, and each one starts unchecked.
            List<TestQuestionViewModel> final = questions.Select(q => new TestQuestionViewModel
            {
                Id = q.Id,
                Question = (from d in db.QuestionMasters where d.Chapter == id && d.Id == q.Id select d.Question).FirstOrDefault(),
                Answer = (from c in db.QuestionMasters where c.Answer == q.Answer select c.Answer).FirstOrDefault(),
                Options = db.OptionMasters.Where(d => d.Question == q.Id).Select(c => new OptionViewModel {
                    ID = c.Id,
                    Option=c.Answer,
                    IsChecked =false
                }).ToList()
            }).ToList();
            return Ok(final);
        }


        /// <summary>
        /// Shape returned by GetQuestions, which fills only Id, Question, Answer and Options, so
        /// Class, Subject, Chapter and Test stay null.
        /// </summary>
        public class TestQuestionViewModel
        {
            public int Id { get; set; }
            public string Class { get; set; }
            public string Subject { get; set; }
            public string Chapter { get; set; }
            public string Question { get; set; }
            public string Answer { get; set; }
            public int? Test { get; set; }
            public List<OptionViewModel> Options { get; set; }


        }

        // GET: api/QuestionMasters/5
        [ResponseType(typeof(QuestionMaster))]
        public async Task<IHttpActionResult> GetQuestionMaster(int id)
        {
            // The id is matched against Chapter, so this returns every question of that chapter as
            // entities; no match gives an empty list rather than NotFound.
            var questions = db.QuestionMasters.Where(c => c.Chapter == id).ToList();
            return Ok(questions);
        }

        // PUT: api/QuestionMasters
        [ResponseType(typeof(void))]
        public async Task<IHttpActionResult> PutQuestionMaster(QuestionMaster questionMaster)
        {
            // Every update re-enables the question, whatever IsEnabled value was sent.
            questionMaster.IsEnabled = true;
            // Marking the whole entity Modified writes all of its columns from the request body,
            // so fields the client omits are saved as their defaults.
            db.Entry(questionMaster).State = EntityState.Modified;

            try
            {
                await db.SaveChangesAsync();
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        // POST: api/QuestionMasters/PostQuestionMaster
        [HttpPost]
        [Route("api/QuestionMasters/PostQuestionMaster/")]
        public async Task<IHttpActionResult> PostQuestionMaster(List<QuestionOptionViewModel> quelist)
        {
            // Each list item becomes one question plus four options; an empty list saves nothing
            // and still returns Ok.
            for( int i = 0; i < quelist.Count; i++) { 
            QuestionOptionViewModel questionMaster = quelist[i];

            QuestionMaster newque = new QuestionMaster();
            newque.Id = 0;
            newque.Class = questionMaster.Class;
            newque.Subject = questionMaster.Subject;
            newque.Chapter = questionMaster.Chapter;
            newque.Question = questionMaster.Question;
            newque.Answer = questionMaster.Answer;
            newque.IsEnabled = questionMaster.IsEnabled;
            db.QuestionMasters.Add(newque);
            // This save must come before the options are built, because they read the key that EF
            // writes into newque.Id after the insert.
            await db.SaveChangesAsync();
                // Options copy the question's Class and IsEnabled but not its Subject or Chapter,
                // and Answer holds the option text.
                OptionMaster optone = new OptionMaster();
                optone.Class = questionMaster.Class;
                optone.Question = newque.Id;
                optone.Answer = questionMaster.OptionOne;
                optone.IsEnabled = questionMaster.IsEnabled;
                db.OptionMasters.Add(optone);
                await db.SaveChangesAsync();
                // Options are saved in the order one, four, two, three, and GetQuestions reads
                // them back without an ordering.
                OptionMaster optfour = new OptionMaster();
                optfour.Class = questionMaster.Class;
                optfour.Question = newque.Id;
                optfour.Answer = questionMaster.OptionFour;
                optfour.IsEnabled = questionMaster.IsEnabled;
                db.OptionMasters.Add(optfour);
                await db.SaveChangesAsync();
                OptionMaster opttwo = new OptionMaster();
                opttwo.Class = questionMaster.Class;
                opttwo.Question = newque.Id;
                opttwo.Answer = questionMaster.OptionTwo;
                opttwo.IsEnabled = questionMaster.IsEnabled;
                db.OptionMasters.Add(opttwo);
                await db.SaveChangesAsync();
                OptionMaster optthree = new OptionMaster();
                optthree.Class = questionMaster.Class;
                optthree.Question = newque.Id;
                optthree.Answer = questionMaster.OptionThree;
                optthree.IsEnabled = questionMaster.IsEnabled;
                db.OptionMasters.Add(optthree);
                await db.SaveChangesAsync();
            }
            return Ok();
        }

        // GET: api/QuestionMasters/DeleteQuestionMaster/5
        [HttpGet]
        [Route("api/QuestionMasters/DeleteQuestionMaster/{id}")]
        public async Task<IHttpActionResult> DeleteQuestionMaster(int id)
        {
            // FindAsync checks entities the context already tracks before it queries, and the
            // removed entity is echoed back in the response.
            QuestionMaster questionMaster = await db.QuestionMasters.FindAsync(id);
            if (questionMaster == null)
            {
                return NotFound();
            }

            db.QuestionMasters.Remove(questionMaster);
            await db.SaveChangesAsync();

            return Ok(questionMaster);
        }

        /// <summary>
        /// Input row for PostQuestionMaster: the question fields plus the text of four options; Id
        /// is not read there, since each new question starts at 0.
        /// </summary>
        public class QuestionOptionViewModel
        {
            public int Id { get; set; }
            public int? Class { get; set; }
            public int? Subject { get; set; }
            public int? Chapter { get; set; }
            public string Question { get; set; }
            public string Answer { get; set; }
            public bool? IsEnabled { get; set; }
            public string OptionOne { get; set; }
            public string OptionTwo { get; set; }
            public string OptionThree { get; set; }
            public string OptionFour { get; set; }
        }

        /// <summary>
        /// Option sent to clients by GetQuestions, where QuestionId is left unset and IsChecked
        /// always starts false.
        /// </summary>
        public class OptionViewModel
        {
            public int ID { get; set; }
            public string QuestionId { get; set; }
            public string Option { get; set; }
            public bool IsChecked { get; set; }
        }

        /// <summary>
        /// Web API calls this when it disposes the controller, and it releases the context shared
        /// by all actions.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }

        private bool QuestionMasterExists(int id)
        {
            return db.QuestionMasters.Count(e => e.Id == id) > 0;
        }
    }
}
