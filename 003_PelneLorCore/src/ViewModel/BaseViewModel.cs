/*
 * Base for view models, providing change notification and a dispose hook. Title and Icon use
 * SetProperty, which raises PropertyChanged only when the stored value actually changes.
 * Subclasses with computed properties call RaisePropertyChanged directly. Dispose only calls the
 * virtual OnDispose, which subclasses override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace PelneLor.Core.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        //private properties
        string title = string.Empty;
        string icon = string.Empty;

        //public properties
        public virtual string Description { get; protected set; }

        //Constructor
        public BaseViewModel()
        {
        }

        //Titles and Icons
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }


        //View Changes
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The caller's member name is filled in automatically; passing an empty string signals
        /// that all properties changed.
        /// </summary>
        internal void RaisePropertyChanged([CallerMemberName] string propertyName = "") 
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //my methods
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            // Uses the type's default equality, so setting Title to "A" twice raises the event
            // once.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        //picky strict safe
        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
