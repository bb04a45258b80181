/*
 * An Entry with a bindable ReturnType that defaults to ReturnType.Fatto, and its own Completed
 * event that is raised only when InvokeCompleted is called.
 */
using System;
using Xamarin.Forms;

namespace TalroRen
{
    public class MyEntry : Entry
    {
        public static readonly BindableProperty ReturnTypeProperty =
          BindableProperty.Create("ReturnType", typeof(ReturnType), typeof(MyEntry), ReturnType.Fatto);

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }
        public event EventHandler Completed;
        public void InvokeCompleted()
        {
            // Raised with null event args, and skipped when there are no subscribers.
            Completed?.Invoke(this, null);
        }



    }
}
