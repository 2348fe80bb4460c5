/*
 * Exposes an anonymous api/Account/Register endpoint that hands the posted model to a UserManager
 * created per controller instance and returns its SecurityInfo result unchanged.
 */
using Application.Security;
using Application.Security.UserManagerClass;
using System.Web.Http;

namespace Application.Api.App.modules
{
    [RoutePrefix("api/Account")]
    public class AccountController : ApiController
    {

        private readonly UserManager _manager;

        public AccountController()
        {
            _manager = new UserManager();

        }

        [Route("Register"), AllowAnonymous]
        public SecurityInfo Register(RegisterUserModel userModel)
        {
            var info = _manager.Register(userModel);
            return info;
        }



    }
}
