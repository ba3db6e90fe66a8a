using Common;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace App.BlackScreen
{
public sealed class ClosablePopupContent : UserControl, IComponentConnector
{
	internal Button CloseButton;

	private bool contentLoaded;

	public ClosablePopupContent()
	{
		InitializeComponent();
	}

	private Popup GetPopup()
	{
		return Parent as Popup;
	}

	private void OnMouseLeftButtonDown(object instance, MouseButtonEventArgs event_0)
	{
		if (!(instance is Button))
		{
			event_0.Handled = true;
		}
	}

	private void OnMouseRightButtonDown(object instance, MouseButtonEventArgs event_0)
	{
		if (!(instance is Button))
		{
			event_0.Handled = true;
		}
	}

	private void OnCloseButtonClick(object instance, RoutedEventArgs event_0)
	{
		if (GetPopup() != null)
		{
			GetPopup().IsOpen = false;
		}
	}

	private void OnHyperlinkRequestNavigate(object instance, RequestNavigateEventArgs event_0)
	{
		event_0.Handled = true;
		OpenUri(event_0.Uri);
	}

	private void OpenUri(Uri uri)
	{
		Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
		GetBlackScreenWindow().AppController.HideBlackScreen();
	}

	private IBlackScreenWindow GetBlackScreenWindow()
	{
		return FindBlackScreenWindow(GetPopup().Parent as FrameworkElement);
	}

	private IBlackScreenWindow FindBlackScreenWindow(FrameworkElement element)
	{
		if (element is IBlackScreenWindow)
		{
			return (IBlackScreenWindow)element;
		}
		if (element == null)
		{
			return null;
		}
		return FindBlackScreenWindow(element.Parent as FrameworkElement);
	}

	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[DebuggerNonUserCode]
	public void InitializeComponent()
	{
		if (!contentLoaded)
		{
			contentLoaded = true;
			Uri resourceLocator = new Uri(NameLookup.eb(1046751700), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int int_0, object object_0)
	{
		switch (int_0)
		{
		case 1:
			((ClosablePopupContent)object_0).MouseLeftButtonDown += OnMouseLeftButtonDown;
			((ClosablePopupContent)object_0).MouseRightButtonDown += OnMouseRightButtonDown;
			break;
		case 2:
			CloseButton = (Button)object_0;
			CloseButton.Click += OnCloseButtonClick;
			break;
		case 3:
			((Hyperlink)object_0).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		default:
			contentLoaded = true;
			break;
		}
	}
}
}
