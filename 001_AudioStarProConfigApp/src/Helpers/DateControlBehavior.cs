using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AudioStarProConfigApp.Helpers
{
    public class DateControlBehavior
    {
        public static readonly DependencyProperty CalendarCloseCommandProperty =
            DependencyProperty.RegisterAttached("CalendarCloseCommand", typeof(ICommand), typeof(DateControlBehavior),
            new PropertyMetadata(null, OnCalendarClosed));

        public static ICommand GetCalendarCloseCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CalendarCloseCommandProperty);
        }

        public static void SetCalendarCloseCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CalendarCloseCommandProperty, value);
        }

        /// <summary>
        /// A command subscribes to CalendarClosed only when there was none before, and null
        /// unsubscribes; targets other than DatePicker are ignored.
        /// </summary>
        static void OnCalendarClosed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DatePicker datePicker)
            {
                if (e.NewValue != null && e.OldValue == null)
                    datePicker.CalendarClosed += datePicker_CalendarClosed;
                else if (e.NewValue == null)
                    datePicker.CalendarClosed -= datePicker_CalendarClosed;
            }
        }

        static void datePicker_CalendarClosed(object sender, RoutedEventArgs e)
        {
            var uiElement = sender as DependencyObject;
            // The command is read when the calendar closes, so replacing it needs no
            // resubscription. The DatePicker becomes its parameter.
            var command = GetCalendarCloseCommand(uiElement);
            command?.Execute(sender);
        }

        public DateControlBehavior()
        {
            
        }
    }
}
