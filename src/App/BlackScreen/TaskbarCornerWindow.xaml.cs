/*
 * Places a small countdown window in the bottom-right corner of the work area once it has loaded,
 * and reports its visibility through ICountdownWindow.
 */
namespace App.BlackScreen
{
    using System.Windows;
    using Common;

    public sealed partial class TaskbarCornerWindow : ICountdownWindow
    {
        public TaskbarCornerWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Событие - Загрузка окна
        /// </summary>
        /// <param name="e"> Параметры события - Загрузка окна</param>

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Rect workArea = SystemParameters.WorkArea;

            // The work area leaves out the taskbar. With Right 1920 and Width 300, Left becomes
            // 1620; the cast drops any fractional part.
            this.Left = (int)(workArea.Right - this.Width);
            this.Top = (int)(workArea.Bottom - this.Height);
        }

        public bool IsWindowVisible()
        {
            return this.IsVisible;
        }
    }
}
