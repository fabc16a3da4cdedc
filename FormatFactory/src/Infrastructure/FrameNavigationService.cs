/*
 * Shows a page in the main window's frame by its key. Each page is created on its first visit and
 * reused afterwards; creating it binds its view model, which registers itself here, so a
 * navigation parameter can be handed to that view model right after.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using FormatFactory;
using FormatFactory.View;
using Infrastructure.ViewModel;

namespace Infrastructure.Navigation
{
    public class FrameNavigationService : IFrameNavigationService
    {
        private readonly Dictionary<string, NavigationViewModel> viewModels = new Dictionary<string, NavigationViewModel>();
        private readonly Dictionary<string, object> pages = new Dictionary<string, object>();
        private readonly Dictionary<string, Type> pageTypes = new Dictionary<string, Type>
        {
            { "AudioConverter", typeof(AudioConvertView) },
            { "ConvertPage", typeof(ConvertPage) },
            { "ContactUs", typeof(ContactUsView) },
        };

        public void RegisterViewModel(string key, NavigationViewModel viewModel)
        {
            viewModels[key] = viewModel;
        }

        /// <summary>
        /// The parameter goes to the page's view model only when it is not null; ContactUs has no
        /// view model.
        /// </summary>
        public void NavigateTo(string pageKey, object parameter = null)
        {
            if (!pages.TryGetValue(pageKey, out var page))
            {
                page = Activator.CreateInstance(pageTypes[pageKey]);
                pages[pageKey] = page;
            }
            ((MainWindow)Application.Current.MainWindow).MainFrame.Navigate(page);
            if (parameter != null && viewModels.TryGetValue(pageKey, out var viewModel))
            {
                viewModel.OnNavigatedTo(parameter);
            }
        }
    }
}
