/*
 * A reusable modal message window that sizes itself to its text, shows an image with one or two
 * buttons, and reports whether OK was pressed. Instance creates a window lazily, and ShowMsg
 * clears it after closing, so each message gets a fresh window. SetSize must run before
 * SetButtons, because the button positions use the width and text height it sets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRAREREX.ARMSelector
{
  public partial class MsgDlg : Window
  {
    const int MIN_WIDTH = 350;
    /// <summary>
    /// The percentage of the primary monitor width the window may use: 1920 * 70 / 100 = 1344.
    /// </summary>
    const int MAX_WIDTH = 70;
    const int DEFAULT_HEIGHT = 130;
    const int AREA_BETWEEN_BUTTONS = 64;

    private static MsgDlg _instance;

    public static MsgDlg Instance
    {
      get
      {
        return _instance ?? (_instance = new MsgDlg());
      }
    }

    public MsgDlg()
    {
      
      InitializeComponent();

      btnCancel.Content = Properties.Resources.BTN_CAPTION_CANCEL;
    }

    /// <summary>
    /// A positive maxTextWidth makes the text wrap at that width, so the height counts every
    /// wrapped line; zero measures it with no width limit.
    /// </summary>
    private Size MeasureTextSize(string text, FontFamily fontFamily,
      FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch,
      double fontSize, double maxTextWidth = 0)
    {
      var ft = new FormattedText(
          text,
          System.Globalization.CultureInfo.CurrentCulture,
          FlowDirection.LeftToRight,
          new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
          fontSize,
          Brushes.Black);
      if (maxTextWidth > 0)
      {
        ft.MaxTextWidth = maxTextWidth;
      }

      return new Size(ft.Width, ft.Height);
    }

    private void SetButtons(bool fOneBtn)
    {
      btnCancel.Visibility = fOneBtn ? Visibility.Hidden : Visibility.Visible;

      // A single button is centred. Two are centred as a group of OK, the gap and Cancel: with a
      // 350 window and 75-wide buttons, OK sits at (350-75-75-64)/2 = 68 and Cancel at 68+75+64 =
      // 207.
      btnOK.Margin = new Thickness(
          fOneBtn ? (Width - btnOK.Width) / 2 : (Width - btnOK.Width - btnCancel.Width - AREA_BETWEEN_BUTTONS)/2, 
          textBlock.Margin.Top + textBlock.Height + btnOK.Height + 15, 0, 0);

      btnCancel.Margin = new Thickness(btnOK.Margin.Left + btnOK.Width + AREA_BETWEEN_BUTTONS, btnOK.Margin.Top, 0, 0);
    }
    private void SetSize(string msg)
    {
      var available_width = (System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width * MAX_WIDTH) / 100;

      var size = MeasureTextSize(msg,textBlock.FontFamily,textBlock.FontStyle, 
        textBlock.FontWeight, textBlock.FontStretch, textBlock.FontSize);

      // Text wider than the limit is clamped to the limit minus the 60 left margin and 20 right
      // padding, so it wraps, and its height is measured again at that width. For example,
      // 1344-60-20 = 1264.
      textBlock.Width = textBlock.Margin.Left + size.Width + 20 > available_width ? available_width - textBlock.Margin.Left - 20 : size.Width;
      textBlock.Height = textBlock.Width < size.Width ? MeasureTextSize(msg, textBlock.FontFamily, textBlock.FontStyle,
        textBlock.FontWeight, textBlock.FontStretch, textBlock.FontSize, textBlock.Width).Height : size.Height;
      textBlock.Text = msg;

      // Never narrower than MIN_WIDTH: 60+200+20 = 280 becomes 350.
      Width = textBlock.Margin.Left + textBlock.Width + 20 < MIN_WIDTH ? MIN_WIDTH : textBlock.Margin.Left + textBlock.Width + 20;
      Height = DEFAULT_HEIGHT + textBlock.Height;
    }

    private bool ShowMsg(string title, string msg, string image_path, bool fOneBtn = true)
    {
      Title = title;
      image.Source = new BitmapImage(new Uri(image_path));
      SetSize(msg);
      SetButtons(fOneBtn);
      // ShowDialog returns a nullable bool, so null and false both count as not confirmed.
      var bResult = ShowDialog() == true;

      Close();

      // The next Instance call builds a new window, since a closed WPF window cannot be shown
      // again.
      _instance = null;

      return bResult;
    }
    public void ShowError(string msg)
    {
      ShowMsg(Properties.Resources.MSG_CAPTION_ERROR, msg, "pack://application:,,,/img/Error.bmp");
    }

    public void ShowWarning(string msg)
    {
      ShowMsg(Properties.Resources.MSG_CAPTION_WARNING, msg, "pack://application:,,,/img/Warning.bmp");
    }

    public bool MessageQuery(string msg)
    {
      return ShowMsg(Properties.Resources.MSG_CAPTION_CONFIRMATION, msg, "pack://application:,,,/img/Confirm.bmp", false);
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes the modal window and ends ShowDialog with that value.
      DialogResult = true;
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        DialogResult = false; 
      }
    }
  }
}
