/*
 * Plain data holders for image requests: two classes pair an identifier string with an image
 * string, and ImageClass pairs a System.Drawing image with a path string. None of them holds logic
 * or validation.
 */
using System.Web;
using System.Web.Http;

using System.Security.Cryptography.X509Certificates;
using System.Drawing.Imaging;
using System.Drawing;
using System.Web.Http.Controllers;
using System.Net.Http;
using System.Net.Http.Formatting;
using Application.Dal.DataModel;

namespace Application.Api.App.shared.ImageCapturing
{
    public class StudentImageDetails
    {
        public string Sid { get; set; }
        public string Image { get; set; }
    }

    public class ImageClass
    {
        public System.Drawing.Image Image { get; set; }
        public string Imagepath { get; set; }
    }

    public class StudentImageDetailss
    {
        public string UserId { get; set; }
        public string Image { get; set; }
    }
}
