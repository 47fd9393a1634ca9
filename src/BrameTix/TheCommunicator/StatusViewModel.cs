using System.Collections.Generic;
using System.Windows;
using ELTADEX.DravaRel.ComponentModel;

namespace BrameTix.TheCommunicator
{
    /// <summary>
    /// A ViewModel representing the state of the application.
    /// </summary>
    public class StatusViewModel :
        NotifyPropertyBase
    {
        private Stack<string> _textStack;

        private string _defaultText;
        private string _text;

        double _progressValue;
        double _progressMaximum = 100;
        Visibility _progressVisibility = Visibility.Hidden;


        /// <summary>
        /// Initializes a new StatusViewModel object.
        /// </summary>
        public StatusViewModel()
        {
            _defaultText = "Ready.";
            _textStack = new Stack<string>();
        }


        /// <summary>
        /// Specifies the default text.
        /// </summary>
        public string DefaultText
        {
            get { return _defaultText; }
            set
            {
                Set("DefaultText", ref _defaultText, value);
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Specifies the current status text.
        /// </summary>
        public string Text
        {
            get
            {
                if (_text != null)
                    return _text;

                else if (_textStack.Count > 0)
                    return _textStack.Peek();

                return _defaultText;
            }
        }

        /// <summary>
        /// Adds a temporary status text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void PushStatus(string text)
        {
            _textStack.Push(text);
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Removes a temporary status text.
        /// </summary>
        public void PopStatus()
        {
            if (_textStack.Count > 0)
                _textStack.Pop();

            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Sets the status text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void SetStatus(string text)
        {
            _text = text;
            OnPropertyChanged("Text");
        }


        /// <summary>
        /// The progress value.
        /// </summary>
        public double ProgressValue
        {
            get { return _progressValue; }
            set { Set("ProgressValue", ref _progressValue, value); }
        }

        /// <summary>
        /// The maximum progress value.
        /// </summary>
        public double ProgressMaximum
        {
            get { return _progressMaximum; }
            set { Set("ProgressMaximum", ref _progressMaximum, value); }
        }

        /// <summary>
        /// The visibility of the progress bar.
        /// </summary>
        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set { Set("ProgressVisibility", ref _progressVisibility, value); }
        }
    }
}
