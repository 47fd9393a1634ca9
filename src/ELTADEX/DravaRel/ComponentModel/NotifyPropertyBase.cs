using System.Collections.Generic;
using System.ComponentModel;

namespace ELTADEX.DravaRel.ComponentModel {
  /// <summary>
  /// Base class of objects that notify their clients when a property value changes
  /// </summary>
  public abstract class NotifyPropertyBase : INotifyPropertyChanged {
    /// <summary>
    /// Occurs when a property value changes
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Stores a property value, and raises PropertyChanged when it changed
    /// </summary>
    /// <typeparam name="T">The type of the property</typeparam>
    /// <param name="propertyName">Name of the property</param>
    /// <param name="field">Field that holds the value</param>
    /// <param name="value">The new value</param>
    protected void Set<T>(string propertyName, ref T field, T value) {
      if (EqualityComparer<T>.Default.Equals(field, value)) return;
      field = value;
      OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Raises PropertyChanged
    /// </summary>
    /// <param name="propertyName">Name of the property that changed</param>
    protected virtual void OnPropertyChanged(string propertyName) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
