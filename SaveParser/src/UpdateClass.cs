/*
 * Base for bindable objects; OnPropertyChanged raises PropertyChanged for one property and does
 * nothing without subscribers.
 */
using System.ComponentModel;
namespace SaveParser
{
	public class UpdateClass : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		// "" refreshes every binding of the object.
		public void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
