/*
 * Describes a video with its channel details and playback URLs, and formats its publish time for
 * display. Only IsFavorite raises PropertyChanged; other properties change silently, so bound
 * views follow only the favorite state.
 */
using System;
using System.ComponentModel;

namespace quameRia.Enderflix.Client.Model
{
    public class Video : INotifyPropertyChanged
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public DateTimeOffset PublishedDate { get; set; }

        public string MediumUrl { get; set; }
        public string HighUrl { get; set; }

        public string ChannelId { get; set; }
        public string ChannelName { get; set; }
        public string ChannelImageUrl { get; set; }
        
        public double Duration { get; set; }

        /// <summary>
        /// Compares calendar dates in local time. A video published yesterday at 21:05 gives
        /// "Yesterday at 9:05 PM" under an English culture. Anything older, or dated in the future,
        /// uses the full date form.
        /// </summary>
        public string Date
        {
            get
            {
                var published = PublishedDate.ToLocalTime();
                if(published.Date == DateTime.Now.Date)
                {
                    return "Today at " + published.ToString("h:mm tt");
                }
                else if(published.Date == DateTime.Now.Date.AddDays(-1))
                {
                    return "Yesterday at " + published.ToString("h:mm tt");
                }

                return published.ToString("d MMMM yyyy h:mm tt");
            }
        }

        private bool _isFavorite;
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;

                // Raised on every set, even when the new value equals the old one.
                NotifyPropertyChanged("IsFavorite");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // Notify Property Changed
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
