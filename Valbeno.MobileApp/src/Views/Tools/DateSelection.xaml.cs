/*
 * Keeps a start and an end date picker in step with the filter range stored in Settings. The
 * constructor loads both stored dates and bounds each picker by the other one. The selection
 * handlers write the picked date back to Settings and then move the opposite picker's limit to it.
 * Two public methods reset both ends of the range, to one day before now or to now.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Valbeno.MobileApp.Helpers;

namespace Valbeno.MobileApp.Views.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateSelection : ContentView
    {
        public DateSelection()
        {
            InitializeComponent();

            dtStart.Date = Settings.FilterStart;
            dtEnd.Date = Settings.FilterEnd;

            dtStart.MaximumDate = Settings.FilterEnd;
            dtEnd.MinimumDate = Settings.FilterStart;
        }

        private void DtEnd_DateSelected(object sender, DateChangedEventArgs e)
        {
            Settings.FilterEnd = dtEnd.Date.ToLocalTime();
            // Posted to the main thread, so the start picker's maximum moves only after the new
            // end date is stored.
            Device.BeginInvokeOnMainThread(() => { dtStart.MaximumDate = Settings.FilterEnd; });
        }

        private void DtStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            Settings.FilterStart = dtStart.Date.ToLocalTime();
            Device.BeginInvokeOnMainThread(() => { dtEnd.MinimumDate = Settings.FilterStart; });
        }

        public void Dun() {
            // Both ends get the same moment one day before now, so the range covers a single day.
            Settings.FilterStart = DateTime.Now.ToLocalTime().AddDays(-1);
            Settings.FilterEnd = DateTime.Now.ToLocalTime().AddDays(-1);
            
            // The limits follow the new range first, so neither date is held at the old range's limit.
            dtStart.MaximumDate = Settings.FilterEnd;
            dtEnd.MinimumDate = Settings.FilterStart;
            dtStart.Date = Settings.FilterStart;
            dtEnd.Date = Settings.FilterEnd;

            // Runs later on the main thread and sets both dates again, after any limit changes the
            // selection handlers queued.
            Device.BeginInvokeOnMainThread(() => {
                dtStart.Date = Settings.FilterStart;
                dtEnd.Date = Settings.FilterEnd;
            });
        }

        public void Bugun()
        {
            Settings.FilterStart = DateTime.Now.ToLocalTime();
            Settings.FilterEnd = DateTime.Now.ToLocalTime();

            // The limits follow the new range first, so neither date is held at the old range's limit.
            dtStart.MaximumDate = Settings.FilterEnd;
            dtEnd.MinimumDate = Settings.FilterStart;
            dtStart.Date = Settings.FilterStart;
            dtEnd.Date = Settings.FilterEnd;

            Device.BeginInvokeOnMainThread(() => {
                dtStart.Date = Settings.FilterStart;
                dtEnd.Date = Settings.FilterEnd;
            });
        }
    }
}
