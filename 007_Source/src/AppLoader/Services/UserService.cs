using Autodesk.Revit.UI.Events;
using zalrator.Revit.Mvvm;
using System;
using System.Threading.Tasks;

namespace zalrator.AppLoader.Services
{
    public class UserService
    {
        public static void Initialize(string userid = null)
        {
            Task task = Task.Run(async () =>
            {
                User = await new UserService().GetUserDataAsync(userid);
            });
        }
        public static UserData RequestUserData(string userid = null)
        {
            return new UserService().GetUserData(userid);
        }

        public static UserData User { get; private set; }

        private string GetUrl(string userid)
        {
            return $@"https://appservice.example/app/autodesk/{userid}";
        }

        private string GetUserId()
        {
            var rie = new RibbonItemEventArgs();
            return rie.Application.Application.LoginUserId;
        }

        public UserData GetUserData(string userid = null)
        {
            if (userid == null)
                userid = GetUserId();
            if (string.IsNullOrEmpty(userid))
                return null;
            var url = GetUrl(userid);
            var text = RequestUtils.DownloadString(url);
            return text.FromJson<UserData>();
        }

        public async Task<UserData> GetUserDataAsync(string userid = null)
        {
            if (userid == null)
                userid = GetUserId();
            if (string.IsNullOrEmpty(userid))
                return null;
            var url = GetUrl(userid);
            var text = await RequestUtils.DownloadStringAsync(url);
            if (text == null)
                return null;
            return text.FromJson<UserData>();
        }
    }
}
