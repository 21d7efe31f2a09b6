/*
 * Application object that loads its XAML, installs the tabbed main page as the root screen, and
 * forwards the platform's sleep notification to subscribers of its Sleep event. Other code reaches
 * the running instance through SharedInstance, which is null if Application.Current is not an App.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;




namespace quameRia.Enderflix.Client.Forms
{
    public partial class App : Application
    {
        public App()
        {
            // Loads App.xaml before the main page is built.
            InitializeComponent();

            MainPage = new MainPage();
        }

        // ################################################################
        // Events
        // ################################################################

        public event EventHandler Sleep;

        // ################################################################
        // Properties
        // ################################################################

        public static App SharedInstance { get { return Current as App; } }

        // ################################################################
        // Methods
        // ################################################################

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // With no subscribers the event field is null, and raising it would throw
            // NullReferenceException.
            if (Sleep == null) return;

            Sleep(this, new EventArgs());
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
