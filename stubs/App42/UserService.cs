// Stands in for the App42 SDK's user service: the users live in App42Cloud.
namespace com.shephertz.app42.paas.sdk.csharp.user
{
    /// <summary>
    /// This stub's User holds only the name, password, email and session id, unlike the SDK's User,
    /// which also carries a profile and roles.
    /// </summary>
    public class User
    {
        private string _userName;
        private string _password;
        private string _email;
        private string _sessionId;

        public User(string userName, string password, string email, string sessionId)
        {
            _userName = userName;
            _password = password;
            _email = email;
            _sessionId = sessionId;
        }

        public string GetUserName() { return _userName; }
        public string GetPassword() { return _password; }
        public string GetEmail() { return _email; }
        public string GetSessionId() { return _sessionId; }
    }

    /// <summary>
    /// Unlike the App42 SDK, which sends each call as a request to the App42 cloud, this stub makes
    /// no network request: each method reads or changes the users kept in App42Cloud and answers
    /// through it.
    /// </summary>
    public class UserService : App42Service
    {
        private static void NoSuchUser(App42CallBack callBack, string name)
        {
            App42Cloud.Fail(callBack, 404, 2000, "Not Found", "User by the name '" + name + "' does not exist.");
        }

        public void CreateUser(string name, string password, string email, App42CallBack callBack)
        {
            if (App42Cloud.CreateUser(name, password, email))
                App42Cloud.Answer(callBack, new User(name, password, email, null));
            else
                App42Cloud.Fail(callBack, 400, 2001, "Bad Request", "The request parameters are invalid. Username '" + name + "' already exists.");
        }

        public void GetUser(string name, App42CallBack callBack)
        {
            App42Cloud.UserRecord user = App42Cloud.FindUser(name);
            if (user != null)
                App42Cloud.Answer(callBack, new User(name, null, user.Email, null));
            else
                NoSuchUser(callBack, name);
        }

        public void DeleteUser(string name, App42CallBack callBack)
        {
            App42Cloud.UserRecord user = App42Cloud.FindUser(name);
            if (user != null)
            {
                App42Cloud.DeleteUser(name);
                App42Cloud.Answer(callBack, new User(name, null, user.Email, null));
            }
            else
                NoSuchUser(callBack, name);
        }

        public void Authenticate(string name, string password, App42CallBack callBack)
        {
            App42Cloud.UserRecord user = App42Cloud.FindUser(name);
            if (user != null && user.Password == password)
                App42Cloud.Answer(callBack, new User(name, null, user.Email, App42Cloud.NewSession()));
            else
                App42Cloud.Fail(callBack, 404, 2002, "Not Found", "UserName/Password did not match. Authentication Failed.");
        }

        public void ChangeUserPassword(string name, string oldPassword, string newPassword, App42CallBack callBack)
        {
            App42Cloud.UserRecord user = App42Cloud.FindUser(name);
            if (user != null && user.Password == oldPassword)
            {
                user.Password = newPassword;
                App42Cloud.Answer(callBack, new User(name, null, user.Email, null));
            }
            else
                App42Cloud.Fail(callBack, 400, 2003, "Bad Request", "Old Password is not matching for user '" + name + "'.");
        }

        public void ResetUserPassword(string name, App42CallBack callBack)
        {
            App42Cloud.UserRecord user = App42Cloud.FindUser(name);
            if (user != null)
            {
                user.Password = System.Guid.NewGuid().ToString("N").Substring(0, 8);
                App42Cloud.Answer(callBack, new User(name, null, user.Email, null));
            }
            else
                NoSuchUser(callBack, name);
        }

        public void UpdateEmail(string name, string email, App42CallBack callBack)
        {
            App42Cloud.UserRecord user = App42Cloud.FindUser(name);
            if (user != null)
            {
                user.Email = email;
                App42Cloud.Answer(callBack, new User(name, null, email, null));
            }
            else
                NoSuchUser(callBack, name);
        }
    }
}
