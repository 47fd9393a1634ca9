using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace ELTADEX.Helpers {
  /// <summary>
  /// Base of view models that hold dependency properties and handle routed commands
  /// </summary>
  public class ViewModelBase : DependencyObject {
    /// <summary>
    /// Determines whether a routed command can execute; commands it does not know are left alone
    /// </summary>
    /// <param name="sender">The object where the event handler is attached</param>
    /// <param name="e">The event data</param>
    public virtual void OnCommandCanExecute(object sender, CanExecuteRoutedEventArgs e) {
    }

    /// <summary>
    /// Executes a routed command; commands it does not know are left alone
    /// </summary>
    /// <param name="sender">The object where the command was executed</param>
    /// <param name="e">The event data</param>
    public virtual void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
    }

    /// <summary>
    /// Sets a running flag when it was not set
    /// </summary>
    /// <param name="flag">The flag: 0 when not running</param>
    /// <returns>True when the flag was 0 and is now set, false when it was already set</returns>
    protected bool NotAlreadyRunning(ref int flag) {
      return Interlocked.CompareExchange(ref flag, 1, 0) == 0;
    }
  }
}
