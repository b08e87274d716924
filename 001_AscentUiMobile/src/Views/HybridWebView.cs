/*
 * A WebView subclass carrying a bindable Uri string and a single string callback, which
 * RegisterAction replaces, Cleanup clears and InvokeAction calls.
 */
using System;

using Xamarin.Forms;

namespace Ascent.Ui.Mobile.Views
{
	public class HybridWebView : WebView
	{
		Action<string> action;

		public static readonly BindableProperty UriProperty = BindableProperty.Create(
			propertyName: "Uri",
			returnType: typeof(string),
			declaringType: typeof(HybridWebView),
			defaultValue: default(string));

		public string Uri
		{
			get { return (string)GetValue(UriProperty); }
			set { SetValue(UriProperty, value); }
		}

		public void RegisterAction(Action<string> callback)
		{
			action = callback;
		}

		public void Cleanup()
		{
			action = null;
		}

		/// <summary>
		/// Returns silently when no callback is registered or data is null, so calls after Cleanup
		/// do nothing.
		/// </summary>
		public void InvokeAction(string data)
		{
			if (action == null || data == null)
			{
				return;
			}
			action.Invoke(data);
		}
	}
}
