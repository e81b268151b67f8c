/*
 * Holds one selectable entry with a name, a frequency and weighting factor text, and raises change
 * events when the weighting factor or checked state changes. Setting Name or Frequency raises no
 * event.
 */
using System.ComponentModel;

namespace AudioStarProConfigApp.ViewModel
{
    public class PtaItem : INotifyPropertyChanged
    {
        private string weightingFactor;
        private bool isChecked;

        public string Name { get; set; }
        public int Frequency { get; set; }

        public string WeightingFactor
        {
            get { return weightingFactor; }
            set
            {
                // Assigning an equal string returns early, so no event fires for an unchanged
                // value.
                if (value == weightingFactor) { return; }
                weightingFactor = value;
                NotifyPropertyChanged("WeightingFactor");
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked) { return; }
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        public bool DisableNotification { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // Nothing is raised when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
