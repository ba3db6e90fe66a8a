using Common;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace App.BlackScreen
{
public sealed class FlickrImagePanel : UserControl, IComponentConnector
{
	private bool initialized;

	internal Button OpenImageButton;

	internal TextBlock StatusTextBlock;

	internal TextBlock DetailsTextBlock;

	internal StackPanel ActionsPanel;

	internal TokenTextBox TagInput;

	internal TextBlock CreditTextBlock;

	internal Hyperlink ImageLink;

	internal System.Windows.Documents.Run CreditRun;

	internal Image ThumbnailImage;

	private bool contentLoaded;

	public FlickrImagePanel()
	{
		InitializeComponent();
	}

	private Popup GetPopup()
	{
		return Parent as Popup;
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

	private void OnIsVisibleChanged(object instance, DependencyPropertyChangedEventArgs event_0)
	{
		if (IsVisible)
		{
			StatusTextBlock.Text = ((!GetBlackScreenWindow().AppController.ImagesNotAllowed) ? BlackScreenStrings.llilII1lill1 : BlackScreenStrings.hh());
			Visibility visibility = (GetBlackScreenWindow().AppController.ImagesNotAllowed ? Visibility.Collapsed : Visibility.Visible);
			OpenImageButton.Visibility = visibility;
			ActionsPanel.Visibility = visibility;
			DetailsTextBlock.Visibility = visibility;
			RefreshTags();
			if (GetBlackScreenWindow().LastShownFlickrImage != null)
			{
				CreditTextBlock.Visibility = visibility;
				CreditRun.Text = GetBlackScreenWindow().LastShownFlickrImage.OwnerName + NameLookup.eb(1046749592) + GetBlackScreenWindow().LastShownFlickrImage.Title + NameLookup.eb(1046749569);
				ImageLink.NavigateUri = GetBlackScreenWindow().LastShownFlickrImage.Uri;
				LoadThumbnail();
			}
		}
	}

	private void RefreshTags()
	{
		TagInput.TextChanged -= OnTagsTextChanged;
		TagInput.SetTokens(GetBlackScreenWindow().AppController.Tags);
		TagInput.TextChanged += OnTagsTextChanged;
	}

	private async Task LoadThumbnail()
	{
		BitmapImage bitmapImage = new BitmapImage(GetBlackScreenWindow().LastShownFlickrImage.ThumbnailUri);
		bitmapImage.DownloadCompleted += OnThumbnailDownloadCompleted;
		ThumbnailImage.Visibility = (GetBlackScreenWindow().AppController.ImagesNotAllowed ? Visibility.Collapsed : Visibility.Visible);
		ThumbnailImage.Source = bitmapImage;
	}

	private void OnThumbnailMouseDown(object instance, MouseButtonEventArgs event_0)
	{
		OpenUri(GetBlackScreenWindow().LastShownFlickrImage.Uri);
	}

	private void OnHideButtonClick(object instance, RoutedEventArgs event_0)
	{
		GetBlackScreenWindow().AppController.HideBlackScreen();
	}

	private void OnOpenImageButtonClick(object instance, RoutedEventArgs event_0)
	{
		GetBlackScreenWindow().AppController.ShowBlackScreen(GetBlackScreenWindow().AppController.ImagesNotAllowed);
	}

	private void OnLoaded(object instance, RoutedEventArgs event_0)
	{
		if (!initialized)
		{
			initialized = true;
			DataContext = GetBlackScreenWindow().AppController;
			TagInput.SetTokenFactory(CreateTag);
		}
	}

	private void OnTagsTextChanged(object instance, TextChangedEventArgs event_0)
	{
		GetBlackScreenWindow().AppController.Tags = TagInput.GetTokens();
	}

	private void OnStartCountdownClick(object instance, RoutedEventArgs event_0)
	{
		GetBlackScreenWindow().AppController.StartCountdown();
	}

	private void OnStopCountdownClick(object instance, RoutedEventArgs event_0)
	{
		GetBlackScreenWindow().AppController.StopCountdown();
	}

	private void OnPreviewTextInput(object instance, TextCompositionEventArgs event_0)
	{
		event_0.Handled = MatchesInputPattern(event_0.Text);
	}

	private bool MatchesInputPattern(string string_0)
	{
		Regex regex = new Regex(NameLookup.eb(1046749577));
		return regex.IsMatch(string_0);
	}

	private void OnPasting(object instance, DataObjectPastingEventArgs event_0)
	{
		if (event_0.DataObject.GetDataPresent(typeof(string)))
		{
			string text = (string)event_0.DataObject.GetData(typeof(string));
			if (MatchesInputPattern(text))
			{
				event_0.CancelCommand();
			}
		}
		else
		{
			event_0.CancelCommand();
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!contentLoaded)
		{
			contentLoaded = true;
			Uri resourceLocator = new Uri(NameLookup.eb(1046749623), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	internal Delegate CreateEventDelegate(Type type_0, string string_0)
	{
		return Delegate.CreateDelegate(type_0, this, string_0);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int int_0, object object_0)
	{
		switch (int_0)
		{
		case 1:
			((FlickrImagePanel)object_0).MouseLeftButtonDown += OnMouseLeftButtonDown;
			((FlickrImagePanel)object_0).MouseRightButtonDown += OnMouseRightButtonDown;
			((FlickrImagePanel)object_0).IsVisibleChanged += OnIsVisibleChanged;
			((FlickrImagePanel)object_0).Loaded += OnLoaded;
			break;
		case 2:
			((Button)object_0).Click += OnCloseButtonClick;
			break;
		case 3:
			OpenImageButton = (Button)object_0;
			OpenImageButton.Click += OnOpenImageButtonClick;
			break;
		case 4:
			((Button)object_0).Click += OnHideButtonClick;
			break;
		case 5:
			StatusTextBlock = (TextBlock)object_0;
			break;
		case 6:
			DetailsTextBlock = (TextBlock)object_0;
			break;
		case 7:
			((Hyperlink)object_0).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 8:
			((TextBox)object_0).PreviewTextInput += OnPreviewTextInput;
			((TextBox)object_0).AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(OnPasting));
			break;
		case 9:
			ActionsPanel = (StackPanel)object_0;
			break;
		case 10:
			((Hyperlink)object_0).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 11:
			TagInput = (TokenTextBox)object_0;
			break;
		case 12:
			((TextBox)object_0).PreviewTextInput += OnPreviewTextInput;
			((TextBox)object_0).AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(OnPasting));
			break;
		case 13:
			((TextBox)object_0).PreviewTextInput += OnPreviewTextInput;
			((TextBox)object_0).AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(OnPasting));
			break;
		case 14:
			((Button)object_0).Click += OnStartCountdownClick;
			break;
		case 15:
			((Button)object_0).Click += OnStopCountdownClick;
			break;
		case 16:
			((Hyperlink)object_0).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 17:
			CreditTextBlock = (TextBlock)object_0;
			break;
		case 18:
			ImageLink = (Hyperlink)object_0;
			ImageLink.RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 19:
			CreditRun = (System.Windows.Documents.Run)object_0;
			break;
		case 20:
			ThumbnailImage = (Image)object_0;
			ThumbnailImage.MouseDown += OnThumbnailMouseDown;
			break;
		default:
			contentLoaded = true;
			break;
		}
	}

	private static void OnThumbnailDownloadCompleted(object instance, EventArgs event_0)
	{
		BitmapImage bitmapImage = instance as BitmapImage;
		if (bitmapImage != null && bitmapImage.CanFreeze)
		{
			bitmapImage.Freeze();
		}
	}

	private static object CreateTag(string string_0)
	{
		if (string_0.EndsWith(NameLookup.eb(1046749519)))
		{
			return string_0.Substring(0, string_0.Length - 1).Trim().ToUpper();
		}
		return null;
	}
}
}
