namespace zalrator.AppLoader.Services
{
    public class UserData
    {
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string JobTitle { get; set; }
        public string Industry { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Language { get; set; }
        public bool AutodeskEmployee { get; set; }

        public override string ToString()
        {
            return Name + " " + Company;
        }
    }
}
