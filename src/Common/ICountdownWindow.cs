namespace Common
{
    /// <summary>
    /// The small window that shows the time left until the countdown shows the black screen. Its
    /// DataContext is the controller, whose CountdownTimeLeft it shows.
    /// </summary>
    public interface ICountdownWindow
    {
        object DataContext { get; set; }
        void Show();
        void Hide();
        bool IsWindowVisible();
    }
}
