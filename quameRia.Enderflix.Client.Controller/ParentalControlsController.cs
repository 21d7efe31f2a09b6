/*
 * Edits the parental control settings in memory and writes them back through the parental controls
 * service when SaveSettings is called.
 */
namespace quameRia.Enderflix.Client.Controller
{
    using System;
    using quameRia.Enderflix.Client.Azure;
    using quameRia.Enderflix.Client.Model;

    public class ParentalControlsController : ControllerBase
    {
        public ParentalControlsController(MobileServiceBase service)
            : base(service)
        {
            // Load runs before Settings is read so the controller starts from the stored settings.
            service.ParentalControlsService.Load();
            this.Settings = service.ParentalControlsService.Settings;
        }

        public ParentalSettings Settings { get; private set; }

        public void UpdateLockOutTimes(ParentalSettings.Day day, TimeSpan startTime, TimeSpan endTime)
        {
            // Changes go to the object returned for that day and are stored only when SaveSettings
            // runs.
            var settings = this.Settings.GetTimeLockOutsForDay(day);

            settings.StartTime = startTime;
            settings.EndTime = endTime;
        }

        public void SaveSettings()
        {
            // Settings is handed back before Save so that Save stores these edits.
            this.Service.ParentalControlsService.Settings = this.Settings;
            this.Service.ParentalControlsService.Save();
        }
    }
}
