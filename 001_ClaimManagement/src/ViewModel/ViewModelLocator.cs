/*
 * Hands view models to XAML bindings through MvvmLight's process-wide SimpleIoc default container.
 */
using GalaSoft.MvvmLight.Ioc;

namespace Claim_Management.ViewModel
{
    /// <summary>
    /// The Locator resource of App.xaml: each view model is created once, on first use, but
    /// each valuation search dialog gets a new one.
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Registering creates nothing yet. GetInstance builds a view model on its first
            // request and returns that same object after. The survey page, billing screen and
            // dialogs therefore keep their state between openings.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<SurveyDetailsViewModel>();
            SimpleIoc.Default.Register<BillingViewModel>();
            SimpleIoc.Default.Register<SearchViewModel>();
            SimpleIoc.Default.Register<InsurersViewModel>();
        }

        public MainViewModel Main
        {
            get { return SimpleIoc.Default.GetInstance<MainViewModel>(); }
        }

        public SurveyDetailsViewModel SurveyDetails
        {
            get { return SimpleIoc.Default.GetInstance<SurveyDetailsViewModel>(); }
        }

        public BillingViewModel Billing
        {
            get { return SimpleIoc.Default.GetInstance<BillingViewModel>(); }
        }

        public SearchViewModel Search
        {
            get { return SimpleIoc.Default.GetInstance<SearchViewModel>(); }
        }

        public SearchAssessmentViewModel SearchAssessment
        {
            // This view model is not registered. Each read builds a fresh one, so one search
            // dialog's models, results and choice never carry over into the next.
            get { return new SearchAssessmentViewModel(); }
        }

        public InsurersViewModel Insurers
        {
            get { return SimpleIoc.Default.GetInstance<InsurersViewModel>(); }
        }
    }
}
