using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Global.ZenvalorExtensions;
using DevExpress.XtraBars.Alerter;

namespace Global.SpecialForms
{
    /// <summary>
    /// Контроллер отображения всплывающих сообщений (singleton)
    /// </summary>
    public class AlertNotificator
    {
        /// <summary>
        /// The singleton is created on first access to Instance, and that first access also starts
        /// the background display thread.
        /// </summary>
        private static readonly Lazy<AlertNotificator> _instance = new Lazy<AlertNotificator>(() => new AlertNotificator());
        public static AlertNotificator Instance { get { return _instance.Value; } }

        public Form ParentForm { get; set; }
        /// <summary>
        /// Alerts are buffered here by DisplayAlert and drained by the background thread, with at
        /// most 50 entries held.
        /// </summary>
        private readonly LimitedConcurrentQueue<AlertParams> _alertQueue = new LimitedConcurrentQueue<AlertParams>(50);

        private class AlertParams
        {
            public string AlertText { get; set; }
            public int DelayInMilliSeconds { get; set; }
            public string Caption { get; set; }
            public Bitmap Image { get; set; }
        }

        // оформление сообщений
        Color backgroundColor;
        Color titleColor;
        Color messageColor;
        double opacity;
        bool isLargeAlerts;
        AlertFormLocation alertFormLocation;

        /// <summary>
        /// The constructor is protected, so Instance is the only way to get an object here. Colours
        /// and position are read from settings before the thread starts, so the first alert already
        /// has a theme.
        /// </summary>
        protected AlertNotificator()
        {
            ReinitAlertSettings();
            Thread thread = new Thread(_threadFunc) { IsBackground = true, Name = "AlertNotificator" };
            thread.Start();
        }

        /// <summary>
        /// This is the worker loop. It drains the queue, shows each alert on the UI thread and
        /// polls again every 500 ms. It never exits, and as a background thread it does not keep
        /// the process alive.
        /// </summary>
        private void _threadFunc()
        {
            while (true)
            {
                int alertsInBatch = 0;
                int delayMax = 1000;
                AlertParams param;
                while (_alertQueue.TryDequeue(out param))
                {
                    // An alert dequeued before ParentForm is set is dropped, not requeued.
                    if (ParentForm == null) continue;
                    if (param == null) continue;
                    // запоминаем наибольшую задержку среди показанных алертов
                    if (delayMax < param.DelayInMilliSeconds) delayMax = param.DelayInMilliSeconds;
                    // отображаем алерт
                    DisplayAlertInternal(param.AlertText, param.DelayInMilliSeconds, param.Caption, param.Image);
                    alertsInBatch++;

                    // After 21 alerts in one drain, the thread pauses for the longest delay seen
                    // in that batch, so at most a screenful shows at once. For example, with
                    // delays of 3000 and 5000 in the batch, it sleeps 5000 ms. The sleep is never
                    // below 1000 ms.
                    if (alertsInBatch > 20)
                    {
                        alertsInBatch = 0;
                        Thread.Sleep(delayMax);
                        delayMax = 1000;
                    }

                }
                // The pause between polls means an alert waits up to about 500 ms before it
                // appears.
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Повторная инициализация сообщений о событиях
        /// </summary>
        public void ReinitAlertSettings()
        {
            // An unknown theme name matches no branch below. The colours then keep their previous
            // values, or default Color values and 0 opacity on the first call.
            string currentTheme = GlobalSettings.Settings.ReadSetting<string>("ProjectMaker", "ProjectPlayer", "AlertThemeName", "Black");
            if (currentTheme == "Black")
            {
                backgroundColor = Color.Black;
                titleColor = Color.DarkGray;
                messageColor = Color.WhiteSmoke;
                opacity = 0.75;
            }
            if (currentTheme == "White")
            {
                backgroundColor = Color.White;
                titleColor = Color.DimGray;
                messageColor = Color.Black;
                opacity = 0.9;
            }
            if (currentTheme == "WhiteRed")
            {
                backgroundColor = Color.White;
                titleColor = Color.FromArgb(227, 111, 84);
                messageColor = Color.FromArgb(214, 33, 9);
                opacity = 0.9;
            }
            if (currentTheme == "Green")
            {
                backgroundColor = Color.FromArgb(39,145,10);
                titleColor = Color.FromArgb(245, 245, 250);
                messageColor = Color.White;
                opacity = 0.9;
            }
            if (currentTheme == "Orange")
            {
                backgroundColor = Color.FromArgb(245, 83, 29);
                titleColor = Color.FromArgb(250, 250, 250);
                messageColor = Color.White;
                opacity = 0.9;
            }
            if (currentTheme == "Blue")
            {
                backgroundColor = Color.FromArgb(14, 117, 207);
                titleColor = Color.FromArgb(250, 250, 250);
                messageColor = Color.White;
                opacity = 0.9;
            }

            // Any value other than the three listed corners falls back to bottom right.
            string currentAlertPosition = GlobalSettings.Settings.ReadSetting<string>("ProjectMaker", "ProjectPlayer", "AlertLocation", "BottomRight");
            switch (currentAlertPosition)
            {
                case "BottomLeft":
                    alertFormLocation = AlertFormLocation.BottomLeft;
                    break;
                case "TopLeft":
                    alertFormLocation = AlertFormLocation.TopLeft;
                    break;
                case "TopRight":
                    alertFormLocation = AlertFormLocation.TopRight;
                    break;
                default:
                    alertFormLocation = AlertFormLocation.BottomRight;
                    break;
            }

            // Large alerts turn off AutoHeight, so the form keeps its fixed size instead of
            // shrinking to the text.
            isLargeAlerts = GlobalSettings.Settings.ReadSetting<bool>("ProjectMaker", "ProjectPlayer", "LargeAlerts", false);
        }

        /// <summary>
        /// our API function to display an alert message (to screen tray)
        /// </summary>
        /// <param name="caption">title/caption of alert, optional</param>
        /// <param name="alertText">String Text of alert</param>
        /// <param name="image">Optional image of type bitmap/image to show in the alert</param>
        /// <param name="delayInMilliSeconds">int value to set the number of milli seconds for the alert to show</param>
        public void DisplayAlert(string caption = "Оповещение", string alertText = "", Bitmap image = null, int delayInMilliSeconds = 3000)
        {
            // This only queues the alert and returns at once, so it can be called from any thread.
            // The bitmap is held by reference until it is shown.
            _alertQueue.Enqueue(new AlertParams { AlertText = alertText, Caption = caption, DelayInMilliSeconds = delayInMilliSeconds, Image = image });
        }

        /// <summary>
        /// our API function to display an alert message (to screen tray)
        /// </summary>
        /// <param name="caption">title/caption of alert, optional</param>
        /// <param name="alertText">String Text of alert</param>
        /// <param name="image">Optional image of type bitmap/image to show in the alert</param>
        /// <param name="delayInMilliSeconds">int value to set the number of milli seconds for the alert to show</param>
        /// <param name="buttonClick">Обработчик нажатий на кнопки OK/Отмена</param>
        public void DisplayQuestion(string caption = "Вопрос", string alertText = "", Bitmap image = null, int delayInMilliSeconds = 3000, AlertButtonClickEventHandler buttonClick = null)
        {
            // Questions skip the queue and are shown immediately. Without a parent form, the
            // question and its handler are ignored.
            if (ParentForm == null) return;
            DisplayQuestionInternal(alertText, delayInMilliSeconds, caption, image, buttonClick);
        }

        /// <summary>
        /// our API function to display an alert message (to screen tray)
        /// </summary>
        /// <param name="caption">title/caption of alert, optional</param>
        /// <param name="alertText">String Text of alert</param>
        /// <param name="image">Optional image of type bitmap/image to show in the alert</param>
        /// <param name="delayInMilliSeconds">int value to set the number of milli seconds for the alert to show</param>
        private void DisplayAlertInternal(string alertText, int delayInMilliSeconds, string caption, Bitmap image = null)
        {
            if (Variables.IsTestSystem) return;
            // The AlertControl must be created and shown on the UI thread of ParentForm, because
            // this method runs on the worker thread.
            ParentForm.InvokeIfRequired(() =>
            {
                AlertControl alertControl = new AlertControl
                {
                    AutoFormDelay = delayInMilliSeconds,
                    ShowCloseButton = true,
                    ShowPinButton = false,
                    AutoHeight = !isLargeAlerts,
                    FormDisplaySpeed = AlertFormDisplaySpeed.Slow,
                    FormShowingEffect = AlertFormShowingEffect.FadeIn,
                    FormLocation = alertFormLocation
                };
                alertControl.LookAndFeel.UseDefaultLookAndFeel = false;
                alertControl.LookAndFeel.SetUltraFlatStyle();
                alertControl.AllowHotTrack = false;

                alertControl.BeforeFormShow += (o, e) =>
                {
                    // Opacity, custom painting and the transparency key are applied per form, just
                    // before it appears.
                    e.AlertForm.OpacityLevel = opacity;
                    e.AlertForm.Paint += AlertFormPaint;
                    // Clicking anywhere on an ordinary alert closes it. Question alerts do not get
                    // this handler, so a stray click cannot dismiss them before a button is
                    // pressed.
                    e.AlertForm.Click += (o1, e1) => { e.AlertForm.Close(); };
                    // Aqua is the transparency key, so areas painted Aqua in AlertFormPaint become
                    // see-through.
                    e.AlertForm.TransparencyKey = Color.Aqua;
                };

                alertControl.Show(ParentForm, caption, alertText, image);
            });
        }

        /// <summary>
        /// our API function to display an alert message (to screen tray)
        /// </summary>
        /// <param name="caption">title/caption of alert, optional</param>
        /// <param name="alertText">String Text of alert</param>
        /// <param name="image">Optional image of type bitmap/image to show in the alert</param>
        /// <param name="delayInMilliSeconds">int value to set the number of milli seconds for the alert to show</param>
        /// <param name="buttonClick">Обработчик нажатий на кнопки OK/Отмена</param>
        private void DisplayQuestionInternal(string alertText, int delayInMilliSeconds, string caption, Bitmap image, AlertButtonClickEventHandler buttonClick)
        {
            if (Variables.IsTestSystem) return;
            ParentForm.InvokeIfRequired(() =>
            {
                AlertControl alertControl = new AlertControl
                {
                    AutoFormDelay = delayInMilliSeconds,
                    ShowCloseButton = true,
                    ShowPinButton = false,
                    AutoHeight = false,
                    FormDisplaySpeed = AlertFormDisplaySpeed.Slow,
                    FormShowingEffect = AlertFormShowingEffect.FadeIn,
                    FormLocation = alertFormLocation
                };
                alertControl.LookAndFeel.UseDefaultLookAndFeel = false;
                alertControl.LookAndFeel.SetUltraFlatStyle();
                alertControl.AllowHotTrack = false;

                alertControl.BeforeFormShow += (o, e) =>
                {
                    e.AlertForm.OpacityLevel = opacity;
                    e.AlertForm.Paint += AlertFormPaint;
                    e.AlertForm.TransparencyKey = Color.Aqua;
                };

                AlertButton alertButtonOk = new AlertButton
                {
                    Name = "OK",
                    Image = Properties.Resources.ok
                };
                AlertButton alertButtonCancel = new AlertButton
                {
                    Name = "Cancel",
                    Image = Properties.Resources.cancel
                };
                alertControl.Buttons.Add(alertButtonOk);
                alertControl.Buttons.Add(alertButtonCancel);
                // The caller's handler receives both the OK and Cancel clicks and has to tell them
                // apart by the button.
                if (buttonClick != null) alertControl.ButtonClick += buttonClick;

                // Пришлось оборачивать в форму, иначе отображалась совсем не там, где ожидается.
                alertControl.Show(new Form(), caption, alertText, image);
            });
        }

        /// <summary>
        /// This replaces the alert's drawing. The caption, text and image are laid out by hand,
        /// with a 60 px left column reserved for the image.
        /// </summary>
        void AlertFormPaint(object sender, PaintEventArgs e)
        {
            // получение текущей формы
            AlertForm alertForm = sender as AlertForm;
            if (alertForm == null) return;

            // Заполнение границы окна алерта
            using (SolidBrush borderBrush = new SolidBrush(Color.Aqua))
            {
                // The whole clip area is first filled with the transparency colour. Then the
                // client area's background is painted one pixel shorter, which leaves a
                // see-through bottom line.
                e.Graphics.FillRectangle(borderBrush, e.ClipRectangle);
            }

            // Заполнение фоном статистики
            using (SolidBrush brush = new SolidBrush(backgroundColor))
            {
                Rectangle backgroundRect = new Rectangle(alertForm.ClientRectangle.Location.X, alertForm.ClientRectangle.Y, alertForm.ClientRectangle.Width, alertForm.ClientRectangle.Height - 1);
                e.Graphics.FillRectangle(brush, backgroundRect);
            }

            // Отрисовка текста
            Rectangle clientRect = alertForm.ClientRectangle;
            Rectangle titleRect = new Rectangle
            {
                X = 60,
                Y = 5,
            };
            // The title area runs from x=60 to 10 px before the right edge. For example, a 300 px
            // wide form gives a title 230 px wide and 14 px high.
            titleRect.Width = clientRect.Width - titleRect.X - 10;
            titleRect.Height = 14;
            using (Font titleFont = new Font("Tahoma", 10f))
            {
                using (SolidBrush drawBrush = new SolidBrush(titleColor))
                {
                    e.Graphics.DrawString(alertForm.AlertInfo.Caption, titleFont, drawBrush, titleRect);
                }


                Rectangle textRect = new Rectangle
                {
                    X = 60,
                    Y = titleRect.Bottom + 9,
                    Width = clientRect.Width - titleRect.X - 10
                };
                // The message starts 9 px below the title, at y=28, and stops 9 px above the
                // bottom.
                textRect.Height = clientRect.Height - textRect.Y - 9;
                using (Font font = new Font("Tahoma", 8))
                using (SolidBrush drawBrush = new SolidBrush(messageColor))
                {
                    e.Graphics.DrawString(alertForm.AlertInfo.Text, font, drawBrush, textRect);

                    // Отрисовка изображения статистики
                    Rectangle imageRect;
                    if (alertForm.AlertInfo.Image != null)
                    {
                        // The image is centred on x=30 and on the form's vertical middle. For
                        // example, a 32×32 image on a 100 px high form is drawn at (14, 34).
                        imageRect = new Rectangle
                        {
                            X = 30 - alertForm.AlertInfo.Image.Width / 2,
                            Y = clientRect.Height / 2 - alertForm.AlertInfo.Image.Height / 2,
                            Width = alertForm.AlertInfo.Image.Width,
                            Height = alertForm.AlertInfo.Image.Height
                        };
                        e.Graphics.DrawImage(alertForm.AlertInfo.Image, imageRect);
                    }
                }
            }
        }

        /// <summary>
        /// creates a rounded rectangle with the specified 
        /// corner radius and rectangle size / bounds
        /// </summary>
        protected static void DrawRoundedRectangle(Graphics gfx, Rectangle bounds, int cornerRadius, Pen drawPen, Brush brush)
        {
            // The four arcs trace the corners clockwise from the top-left, and CloseAllFigures
            // joins them into straight edges. The cornerRadius value is passed as the arc's width
            // and height.
            System.Drawing.Drawing2D.GraphicsPath gfxPath = new System.Drawing.Drawing2D.GraphicsPath();
            drawPen.EndCap = drawPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            gfxPath.AddArc(bounds.X, bounds.Y, cornerRadius, cornerRadius, 180, 90);
            gfxPath.AddArc(bounds.X + bounds.Width - cornerRadius, bounds.Y, cornerRadius, cornerRadius, 270, 90);
            gfxPath.AddArc(bounds.X + bounds.Width - cornerRadius, bounds.Y + bounds.Height - cornerRadius, cornerRadius, cornerRadius, 0, 90);
            gfxPath.AddArc(bounds.X, bounds.Y + bounds.Height - cornerRadius, cornerRadius, cornerRadius, 90, 90);
            gfxPath.CloseAllFigures();

            gfx.FillPath(brush, gfxPath);
            gfx.DrawPath(drawPen, gfxPath);
        }
    }
}
