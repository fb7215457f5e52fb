using zalrator.AppLoader.Services;
using zalrator.AppLoader.Views;
using zalrator.Revit.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;

namespace zalrator.AppLoader.ViewModels
{
    /// <summary>
    /// OptionsViewModel: the options of a new solution ('dotnet new' template)
    /// </summary>
    public class OptionsViewModel : ObservableObject
    {
        public static OptionsViewModel ViewModel { get; } = new OptionsViewModel();

        public ObservableCollection<IDotNetOptionsModel> Models { get; } = new ObservableCollection<IDotNetOptionsModel>();

        /// <summary>
        /// Set the values of the options Company and Authors
        /// </summary>
        public void Set(string company, string authors)
        {
            foreach (var model in Models.Where(e => e.Name == "Company"))
                model.Value = company;
            foreach (var model in Models.Where(e => e.Name == "Authors"))
                model.Value = authors;
        }

        public void Show()
        {
            new OptionsView(this).ShowDialog();
        }
    }
}
