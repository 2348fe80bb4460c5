/*
 * Wraps one byte array, Documents, that carries raw document content.
 */
namespace DMS.DAL.ViewModel
{
    public class RENDARENStudentDocuments
    {
        public byte[] Documents { get; set; }
    }
}
