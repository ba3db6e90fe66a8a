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

	private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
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

	private void OnThumbnailMouseDown(object sender, MouseButtonEventArgs e)
	{
		OpenUri(GetBlackScreenWindow().LastShownFlickrImage.Uri);
	}

	private void OnHideButtonClick(object sender, RoutedEventArgs e)
	{
		GetBlackScreenWindow().AppController.HideBlackScreen();
	}

	private void OnOpenImageButtonClick(object sender, RoutedEventArgs e)
	{
		GetBlackScreenWindow().AppController.ShowBlackScreen(GetBlackScreenWindow().AppController.ImagesNotAllowed);
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		if (!initialized)
		{
			initialized = true;
			DataContext = GetBlackScreenWindow().AppController;
			TagInput.SetTokenFactory(CreateTag);
		}
	}

	private void OnTagsTextChanged(object sender, TextChangedEventArgs e)
	{
		GetBlackScreenWindow().AppController.Tags = TagInput.GetTokens();
	}

	private void OnStartCountdownClick(object sender, RoutedEventArgs e)
	{
		GetBlackScreenWindow().AppController.StartCountdown();
	}

	private void OnStopCountdownClick(object sender, RoutedEventArgs e)
	{
		GetBlackScreenWindow().AppController.StopCountdown();
	}

	private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		e.Handled = MatchesInputPattern(e.Text);
	}

	private bool MatchesInputPattern(string text)
	{
		Regex regex = new Regex(NameLookup.eb(1046749577));
		return regex.IsMatch(text);
	}

	private void OnPasting(object sender, DataObjectPastingEventArgs e)
	{
		if (e.DataObject.GetDataPresent(typeof(string)))
		{
			string text = (string)e.DataObject.GetData(typeof(string));
			if (MatchesInputPattern(text))
			{
				e.CancelCommand();
			}
		}
		else
		{
			e.CancelCommand();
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
	internal Delegate CreateEventDelegate(Type delegateType, string handler)
	{
		return Delegate.CreateDelegate(delegateType, this, handler);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((FlickrImagePanel)target).MouseLeftButtonDown += OnMouseLeftButtonDown;
			((FlickrImagePanel)target).MouseRightButtonDown += OnMouseRightButtonDown;
			((FlickrImagePanel)target).IsVisibleChanged += OnIsVisibleChanged;
			((FlickrImagePanel)target).Loaded += OnLoaded;
			break;
		case 2:
			((Button)target).Click += OnCloseButtonClick;
			break;
		case 3:
			OpenImageButton = (Button)target;
			OpenImageButton.Click += OnOpenImageButtonClick;
			break;
		case 4:
			((Button)target).Click += OnHideButtonClick;
			break;
		case 5:
			StatusTextBlock = (TextBlock)target;
			break;
		case 6:
			DetailsTextBlock = (TextBlock)target;
			break;
		case 7:
			((Hyperlink)target).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 8:
			((TextBox)target).PreviewTextInput += OnPreviewTextInput;
			((TextBox)target).AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(OnPasting));
			break;
		case 9:
			ActionsPanel = (StackPanel)target;
			break;
		case 10:
			((Hyperlink)target).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 11:
			TagInput = (TokenTextBox)target;
			break;
		case 12:
			((TextBox)target).PreviewTextInput += OnPreviewTextInput;
			((TextBox)target).AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(OnPasting));
			break;
		case 13:
			((TextBox)target).PreviewTextInput += OnPreviewTextInput;
			((TextBox)target).AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(OnPasting));
			break;
		case 14:
			((Button)target).Click += OnStartCountdownClick;
			break;
		case 15:
			((Button)target).Click += OnStopCountdownClick;
			break;
		case 16:
			((Hyperlink)target).RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 17:
			CreditTextBlock = (TextBlock)target;
			break;
		case 18:
			ImageLink = (Hyperlink)target;
			ImageLink.RequestNavigate += OnHyperlinkRequestNavigate;
			break;
		case 19:
			CreditRun = (System.Windows.Documents.Run)target;
			break;
		case 20:
			ThumbnailImage = (Image)target;
			ThumbnailImage.MouseDown += OnThumbnailMouseDown;
			break;
		default:
			contentLoaded = true;
			break;
		}
	}

	private static void OnThumbnailDownloadCompleted(object sender, EventArgs e)
	{
		BitmapImage bitmapImage = sender as BitmapImage;
		if (bitmapImage != null && bitmapImage.CanFreeze)
		{
			bitmapImage.Freeze();
		}
	}

	private static object CreateTag(string text)
	{
		if (text.EndsWith(NameLookup.eb(1046749519)))
		{
			return text.Substring(0, text.Length - 1).Trim().ToUpper();
		}
		return null;
	}
}
}
