/*
 * Holds a nested data class for one biometric record: a numeric ID, a user id and name, two
 * template strings and a shift.
 */
namespace Application.Helpers
{
    public class BiometricsHelpers
    {
        public class BiometricDetails
        {
            public int ID { get; set; }
            public string UserID { get; set; }
            public string UserName { get; set; }
            public string Templateone { get; set; }
            public string Templatetwo { get; set; }
            public string Shift { get; set; }
        }
    }
}
