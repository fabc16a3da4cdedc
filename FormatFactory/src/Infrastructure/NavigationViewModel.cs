/*
 * Base of the view models behind the main window's frame pages: each registers itself with the
 * navigation service under its page key, and the service hands it the parameter of a navigation.
 */
using GalaSoft.MvvmLight;
using Infrastructure.Navigation;

namespace Infrastructure.ViewModel
{
    public abstract class NavigationViewModel : ViewModelBase
    {
        protected IFrameNavigationService NavigationService { get; }

        protected NavigationViewModel(IFrameNavigationService navigationService, string key)
        {
            NavigationService = navigationService;
            navigationService.RegisterViewModel(key, this);
        }

        /// <summary>
        /// Called by the navigation service when the frame navigates to this view model's page.
        /// </summary>
        public void OnNavigatedTo(object param)
        {
            NavigationFrom(param);
        }

        protected virtual void NavigationFrom(object param)
        {
        }
    }
}
