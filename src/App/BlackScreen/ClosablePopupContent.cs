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

	private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (!(sender is Button))
		{
			e.Handled = true;
		}
	}

	private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (!(sender is Button))
		{
			e.Handled = true;
		}
	}

	private void OnCloseButtonClick(object sender, RoutedEventArgs e)
	{
		if (GetPopup() != null)
		{
			GetPopup().IsOpen = false;
		}
	}

	private void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
	{
		e.Handled = true;
		OpenUri(e.Uri);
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
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((ClosablePopupContent)target).MouseLeftButtonDown += OnMouseLeftButtonDown;
			((ClosablePopupContent)target).MouseRightButtonDown += OnMouseRightButtonDown;
			break;
		case 2:
			CloseButton = (Button)target;
			CloseButton.Click += OnCloseButtonClick;
			break;
		case 3:
			((Hyperlink)target).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		default:
			contentLoaded = true;
			break;
		}
	}
}
}
