/*
 * Carries one question and its answer, with class, subject and chapter as strings where
 * QuestionMaster holds them as nullable ints.
 */
namespace Application.Bal.ViewModels
{
    public class QuestionViewModel
    {
        public int ID { get; set; }
        public string Class { get; set; }
        public string Subject { get; set; }
        public string Chapter { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }
}
