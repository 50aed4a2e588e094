/*
 * Builds a HeatStressAcknowledgement modal and gives it the page lookup, the view model lookup and
 * a camera provider. A caller may pass HeatStressAcknowledgementData, or get a freshly constructed
 * one.
 */
using CommunityToolkit.Maui.Core;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class HeatStressAcknowledgementPageFactory : IPageFactory<HeatStressAcknowledgement, HeatStressAcknowledgementData>, IPageFactory<HeatStressAcknowledgement>
    {
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;
        /// <summary>
        /// The camera provider is held from construction and passed to every modal this factory
        /// creates.
        /// </summary>
        private readonly ICameraProvider _cameraProvider;

        public HeatStressAcknowledgementPageFactory(PageFactory pageFactory, ViewModelFactory viewModelFactory, ICameraProvider cameraProvider)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
            _cameraProvider = cameraProvider;
        }

        public HeatStressAcknowledgement GetPage(HeatStressAcknowledgementData options)
        {
            return new HeatStressAcknowledgement(_pageFactory, _viewModelFactory, options, _cameraProvider);
        }

        public HeatStressAcknowledgement GetPage()
        {
            // The parameterless path gives the modal a new HeatStressAcknowledgementData built
            // with its default constructor, so the modal always gets a data object.
            return new HeatStressAcknowledgement(_pageFactory, _viewModelFactory, new HeatStressAcknowledgementData(), _cameraProvider);
        }
    }
}
