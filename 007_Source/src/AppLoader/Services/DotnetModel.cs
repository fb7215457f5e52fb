namespace zalrator.AppLoader.Services
{
    public class DotnetModel
    {
        public DotnetModel(string dotnetLine)
        {
            var values = dotnetLine.SplitDoubleSpace();
            if (values.Length > 0) Name = values[0];
            if (values.Length > 1) Solution = values[1];
            if (values.Length > 2) Languages = values[2];
            if (values.Length > 3) Tags = values[3];
        }

        public string Name { get; set; }
        public string Solution { get; set; }
        public string Languages { get; set; }
        public string Tags { get; set; }

        public override string ToString()
        {
            return Name + "\n\t" + Solution;
        }
    }
}
