/*
 * Drives a full-screen, touch-oriented front end for a serial distance sensor: it connects a
 * SensorClass over a chosen COM port, receives single distance samples and CCD profiles through
 * sensor events, and shows them on three sliding tabs (Distance, Profile, Options). Sensor
 * callbacks and both System.Timers timers arrive off the UI thread, so every UI change is
 * marshalled through Dispatcher.Invoke. The distance tab keeps a rolling history queue plus
 * running min/max, and a 200 ms display timer copies the latest sample into the big label. Tapping
 * the value or the profile graph toggles a paused state (m_stopProgram) that stops sensor polling
 * and draws the held values in red. Tab changes run a slide-and-fade storyboard whose completion
 * selects the new tab and restarts the polling that tab needs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MiriLor.Sensor;

namespace MiriLor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Capacity of the distance history and the number of points the history graph is told to
        /// span; see the enqueue logic for how many values the queue actually keeps.
        /// </summary>
        private static int VALUES_HISTORY_SIZE = 600;
        /// <summary>
        /// Period in milliseconds of the label refresh timer, decoupled from how fast the sensor
        /// delivers samples.
        /// </summary>
        private static int DISPLAY_TIMER_VALUE = 200;

        /// <summary>
        /// Primary screen size in device-independent pixels; all layout sizes and the slide
        /// distance of tab animations are derived from it.
        /// </summary>
        private Size m_screenResolution;
        /// <summary>
        /// Virtual layout grid of 64 x 36 cells; graph sizes are given as a number of these cells.
        /// </summary>
        private Size m_gridResolution;

        /// <summary>
        /// Rolling window of recent distance samples, mutated only inside Dispatcher.Invoke so it
        /// is never changed while the graph draws it.
        /// </summary>
        private Queue<Int32> m_measuredValues;
        /// <summary>
        /// Sentinels meaning "no sample since the last reset"; the display code skips updating the
        /// min/max labels while they still hold these values.
        /// </summary>
        private Int32 m_measuredValueMin = Int32.MaxValue;
        private Int32 m_measuredValueMax = Int32.MinValue;


        /// <summary>
        /// Paused flag: true after freeze(), false after unfreeze(). While set, tab changes do not
        /// restart sensor polling and values are shown in m_pausedColor.
        /// </summary>
        private bool m_stopProgram = false;


        /// <summary>
        /// Last stylus system gesture seen; StylusUp only treats a release as a swipe when this is
        /// Drag.
        /// </summary>
        private SystemGesture m_tcGesture;
        private Point m_tcStartPosition;
        private double m_textSize;

        private SensorClass m_sensor;
        private TargetTab m_targetTab;

        private Classes.XMLAppConf m_xmlAppConf;
        private XMLConfigurations m_xmlConf;
        private XMLConfigurations m_xmlConf_temp;
        private String[] m_xmlFiles;
        private String m_defauultAppXmlFile = "settings.xml";

        private System.Timers.Timer m_measuredValue_display;

        private SensorDataFormat m_actualData;
        private bool m_connected = false;

        private int m_colHeaderDistance;
        /// <summary>
        /// One-shot delay (it stops itself when it fires) that lets a stylus tap be told apart from
        /// a drag before the pause toggle happens.
        /// </summary>
        private System.Timers.Timer m_gestureTimer;
        /// <summary>
        /// Set when a Drag gesture is recognised during the current stylus contact, which cancels
        /// the pending pause toggle.
        /// </summary>
        private bool m_gestureDone = false;
        private bool m_measuredValueClicked = false;
        private bool m_graphProfileClicked = false;
        /// <summary>
        /// Set on StylusDown; the mouse click handlers check it so a stylus tap defers its toggle
        /// to m_gestureTimer instead of toggling at once.
        /// </summary>
        private bool m_stylusDownClicked = false;

        private int m_threshold;

        private Storyboard m_animationShiftStoryboard;
        private Storyboard m_animationFadeInStoryboard;
        private Storyboard m_animationFadeInOutStoryboard;
        private RadialGradientBrush m_gradientHeader;

        /// <summary>
        /// Semi-transparent red used for all paused value labels and profile labels.
        /// </summary>
        private SolidColorBrush m_pausedColor = new SolidColorBrush(Color.FromArgb(180, 191, 48, 48));
        private SolidColorBrush m_brushInactive = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));
        private SolidColorBrush m_brushBackground = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
        private SolidColorBrush m_brushActive = Brushes.White;

        public MainWindow()
        {
            // setControlsDefaults needs the named controls that InitializeComponent creates, so it
            // must run after it.
            InitializeComponent();
            setControlsDefaults();
            m_xmlAppConf = new Classes.XMLAppConf(m_defauultAppXmlFile);
            m_xmlConf = new XMLConfigurations("XML/Default.xml");
            // Fills the port list from the ports present now; the saved default port is then
            // selected by value, which leaves no selection if that port is absent.
            cbSerialPort.ItemsSource = SerialPort.GetPortNames();
            cbSerialPort.SelectedValue = m_xmlAppConf.DefaultCom;
            // The display timer is only created here; afterTabChange, freeze and unfreeze start
            // it.
            m_measuredValues = new Queue<Int32>(VALUES_HISTORY_SIZE);
            graphHistory.HistoryLength = VALUES_HISTORY_SIZE;

            graphHistory.MaxValue = 200000;

            m_measuredValue_display = new System.Timers.Timer();
            m_measuredValue_display.Interval = DISPLAY_TIMER_VALUE;
            m_measuredValue_display.Elapsed += new System.Timers.ElapsedEventHandler(m_measuredValue_display_Elapsed);

            //timers
            m_gestureTimer = new  System.Timers.Timer();
            // 200 ms is the window in which a stylus contact can turn into a drag before a tap is
            // acted on.
            m_gestureTimer.Interval = 200;
            m_gestureTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_gestureTimer_Elapsed);
        }

        /// <summary>
        /// Runs on a thread-pool thread 200 ms after StylusDown. A tap on the value label or
        /// profile graph, with no drag seen, toggles pause; then all per-contact flags are cleared
        /// so the next contact starts fresh whether or not a toggle happened.
        /// </summary>
        private void m_gestureTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first makes the timer fire once per StylusDown rather than repeating.
            m_gestureTimer.Stop();
            if (!m_gestureDone)
            {
                if (m_measuredValueClicked ||
                    m_graphProfileClicked)
                {
                    if (!m_stopProgram)
                    {
                        freeze();
                    }
                    else
                    {
                        unfreeze();
                    }            
                }
            }
            m_gestureDone = false;
            m_measuredValueClicked = false;
            m_graphProfileClicked = false;
            m_stylusDownClicked = false;
        }

        /// <summary>
        /// Restores the sentinels so the next sample becomes both the new min and max; the min/max
        /// labels keep their old text until then.
        /// </summary>
        private void resetMinMax()
        {
            m_measuredValueMin = Int32.MaxValue;
            m_measuredValueMax = Int32.MinValue;
        }

        /// <summary>
        /// Fires every DISPLAY_TIMER_VALUE ms and copies the latest sample into the labels on the
        /// UI thread; it does nothing until the first sample has arrived.
        /// </summary>
        private void m_measuredValue_display_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                               () =>
                                                               {
                                                                   if (m_actualData != null)
                                                                   {
                                                                       // Colours are reset to white each tick and then
                                                                       // overridden when paused, so the label follows the
                                                                       // pause state without any extra bookkeeping.
                                                                       lblMeasuredValue.Foreground = Brushes.White;
                                                                       lblMeaseuredValue_unit.Foreground = Brushes.White;
                                                                       if (m_stopProgram)
                                                                       {
                                                                           lblMeasuredValue.Foreground = m_pausedColor;
                                                                       }
                                                                       lblMeasuredValue.Content = m_actualData.MeasuredValue.numberFormat();
                                                                       if (m_measuredValueMin != Int32.MaxValue)
                                                                       {
                                                                           lblMinValue.Content = m_measuredValueMin.numberFormat();
                                                                       }

                                                                       if (m_measuredValueMax != Int32.MinValue)
                                                                       {
                                                                           lblMaxValue.Content = m_measuredValueMax.numberFormat();
                                                                       }
                                                                   }
                                                               }
                                                                ));

        }

        /// <summary>
        /// Called by the sensor for each distance sample. The history queue, drawing and min/max
        /// tracking are all handled on the UI thread, so the queue is never drawn while it changes.
        /// </summary>
        private void m_sensor_OnMeasuredDataRecieve(SensorDataFormat _sensorData)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                                    () =>
                                                                    {
                                                                        // Enqueue first, then drop the oldest when the count
                                                                        // reaches VALUES_HISTORY_SIZE: with 599 values
                                                                        // queued, the 600th enqueue brings the count to 600
                                                                        // and one is removed, so after this block the queue
                                                                        // holds at most 599 values.
                                                                        m_measuredValues.Enqueue(_sensorData.MeasuredValue);
                                                                        if (m_measuredValues.Count == VALUES_HISTORY_SIZE)
                                                                        {
                                                                            m_measuredValues.Dequeue();
                                                                        }
                                                                        // Stored for the display timer, which shows it on
                                                                        // its next tick rather than on every sample.
                                                                        m_actualData = _sensorData;
                                                                        graphHistory.drawValues(m_measuredValues);
                                                                        // Min and max are updated here for every sample,
                                                                        // including those received while paused.
                                                                        if (m_measuredValueMax < _sensorData.MeasuredValue)
                                                                        {
                                                                            m_measuredValueMax = _sensorData.MeasuredValue;
                                                                        }
                                                                        if (m_measuredValueMin > _sensorData.MeasuredValue)
                                                                        {
                                                                            m_measuredValueMin = _sensorData.MeasuredValue;
                                                                        }
                                                                    }

                                                                    ));
        }

        /// <summary>
        /// Handles one CCD profile on the UI thread: it colours the profile labels and graph by
        /// pause state, redraws the graph, and fills the metadata labels.
        /// </summary>
        private void m_sensor_OnProfileRecieve(SensorProfileFormat _profile)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                                    () =>
                                                                    {
                                                                        if (m_stopProgram)
                                                                        {
                                                                            // DrawRed is switched with the labels so the graph
                                                                            // matches the paused colour scheme.
                                                                            graphProfile.DrawRed = true;
                                                                            lblProfileDistance.Foreground = m_pausedColor;
                                                                            lblProfileTemp.Foreground = m_pausedColor;
                                                                            lblProfileCent.Foreground = m_pausedColor;
                                                                            lblProfileExpo.Foreground = m_pausedColor;
                                                                            lblProfileStatus.Foreground = m_pausedColor;
                                                                            lblProfileDistanceTitle.Foreground = m_pausedColor;
                                                                            lblProfileTempTitle.Foreground = m_pausedColor;
                                                                            lblProfileCentTitle.Foreground = m_pausedColor;
                                                                            lblProfileExpoTitle.Foreground = m_pausedColor;
                                                                            lblProfileStatusTitle.Foreground = m_pausedColor;

                                                                        }
                                                                        else
                                                                        {
                                                                            graphProfile.DrawRed = false;
                                                                            lblProfileDistance.Foreground = Brushes.White;
                                                                            lblProfileTemp.Foreground = Brushes.White;
                                                                            lblProfileCent.Foreground = Brushes.White;
                                                                            lblProfileExpo.Foreground = Brushes.White;
                                                                            lblProfileStatus.Foreground = Brushes.White;
                                                                            lblProfileDistanceTitle.Foreground = Brushes.White;
                                                                            lblProfileTempTitle.Foreground = Brushes.White;
                                                                            lblProfileCentTitle.Foreground = Brushes.White;
                                                                            lblProfileExpoTitle.Foreground = Brushes.White;
                                                                            lblProfileStatusTitle.Foreground = Brushes.White;
                                                                        }
                                                                        graphProfile.drawValues(_profile.ProfileData);
                                                                        lblProfileExpo.Content = _profile.Expo;
                                                                        lblProfileDistance.Content = _profile.Distance.numberFormat() + " mm";
                                                                        lblProfileStatus.Content = _profile.Status;
                                                                        // Invariant culture forces a dot decimal separator;
                                                                        // e.g. 23.46 becomes "23.5 °C".
                                                                        lblProfileTemp.Content = _profile.Temp.ToString("#0.0", System.Globalization.CultureInfo.InvariantCulture) + " °C";
                                                                        lblProfileCent.Content = _profile.Centroid;
                                                                    }

                                                                    ));
        }


        /// <summary>
        /// Sizes fonts, graphs and tab panels from the screen resolution. Example on 1920 x 1080:
        /// m_textSize = 19.2, one grid cell is 30 x 30, so both graphs are 62 * 30 = 1860 wide, the
        /// history graph is 15 * 30 = 450 high and the profile graph 28 * 30 = 840 high.
        /// </summary>
        private void setControlsDefaults()
        {
            m_screenResolution.Width = SystemParameters.PrimaryScreenWidth;
            m_screenResolution.Height = SystemParameters.PrimaryScreenHeight;

            m_gridResolution.Width = 64;
            m_gridResolution.Height = 36;

            m_textSize = m_screenResolution.Width / 100;

            // Stored as dynamic resources so styles that reference these keys scale with the
            // screen width.
            Resources["labelOptionsHeaderTextSize"] = 2 * m_textSize;
            Resources["labelHeaderTextSize"] = m_textSize * 1.5;
            Resources["labelTextSize"] = m_textSize * 1.1;
            Resources["buttonTextSize"] = m_textSize;
            Resources["defaultTextSize"] = m_textSize * 1.5;
            Resources["labelMinMaxTextSize"] = m_textSize * 3;

            lblMeasuredValue.FontSize = m_screenResolution.Height / 5;
            lblMeaseuredValue_unit.FontSize = m_textSize * 4;
            // Header highlight: a faint blue glow rising from the bottom centre and fading to
            // transparent three quarters of the way out.
            m_gradientHeader = new RadialGradientBrush();
            m_gradientHeader.GradientOrigin = new System.Windows.Point(0.5, 1);
            m_gradientHeader.GradientStops.Add(new GradientStop(Color.FromArgb(50, 3, 101, 199), 0.0));
            m_gradientHeader.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 255, 255), 0.75));

            lblHeaderDistance.Foreground = m_brushInactive ;
            lblHeaderProfile.Foreground = m_brushInactive ;
            // Options is shown as the active header at startup, matching the tab the UI begins on
            // before a sensor is connected.
            lblHeaderOptions.Foreground = m_brushActive;
            lblHeaderOptions.Background = m_gradientHeader;

            tabControlMain.Width = m_screenResolution.Width;
            gridTabItem1.Width = m_screenResolution.Width;
            gridTabItem2.Width = m_screenResolution.Width;
            gridTabItem3.Width = m_screenResolution.Width;

            graphHistory.Width = (m_screenResolution.Width / m_gridResolution.Width) * 62;
            graphHistory.Height = (m_screenResolution.Height / m_gridResolution.Height) * 15;
            graphHistory.drawBasicLines();

            graphProfile.Width = (m_screenResolution.Width / m_gridResolution.Width) * 62;
            graphProfile.Height = (m_screenResolution.Height / m_gridResolution.Height) * 28;
            graphProfile.drawBasicLines();

            m_colHeaderDistance = Grid.GetColumn(lblHeaderDistance);
            // Detaching these handlers means the Distance and Profile headers react to clicks only
            // after connectionDefaults attaches them on a successful connect; removing a handler
            // that is not attached has no effect.
            lblHeaderDistance.MouseLeftButtonDown -= new MouseButtonEventHandler(this.lblHeaderDistance_MouseLeftButtonDown);
            lblHeaderProfile.MouseLeftButtonDown -= new MouseButtonEventHandler(this.lblHeaderProfile_MouseLeftButtonDown);
        }

        /// <summary>
        /// Called once the new tab is selected. It cancels any lingering margin animations, puts
        /// every panel back at zero margin and full opacity, then highlights the current header and
        /// starts only the polling and display timer that the selected tab needs.
        /// </summary>
        private void afterTabChange()
        {
            // Passing null removes the slide animation so the local Margin set below takes effect;
            // otherwise the animated value would keep the panel off screen.
            gridTabItem1.BeginAnimation(FrameworkElement.MarginProperty, null);
            gridTabItem2.BeginAnimation(FrameworkElement.MarginProperty, null);
            gridTabItem3.BeginAnimation(FrameworkElement.MarginProperty, null);

            Thickness thickness = new Thickness(0, 0, 0, 0);
            gridTabItem1.Margin = thickness;
            gridTabItem2.Margin = thickness;
            gridTabItem3.Margin = thickness;
            gridTabItem1.Opacity = 1;
            gridTabItem2.Opacity = 1;
            gridTabItem3.Opacity = 1;
            // Stopped for every tab and restarted only for Distance, so the label refresh runs
            // only while that tab is shown.
            m_measuredValue_display.Stop();

            lblHeaderDistance.Background = null;
            lblHeaderProfile.Background = null;
            lblHeaderOptions.Background = null;

            if (tabControlMain.SelectedValue == tabItemDistance)
            {
                lblHeaderDistance.Background = m_gradientHeader;
                lblHeaderDistance.Foreground = m_brushActive;
                lblHeaderProfile.Foreground = m_brushInactive;
                lblHeaderOptions.Foreground = m_brushInactive;
                m_measuredValue_display.Start();
                // No sensor means not yet connected; while paused, polling stays off until
                // unfreeze().
                if (m_sensor != null && 
                    !m_stopProgram)
                {
                    m_sensor.startTimer(TimerType.MainReadingRecieving);
                }
            }
            if (tabControlMain.SelectedValue == tabItemProfile)
            {
                lblHeaderProfile.Background = m_gradientHeader;
                lblHeaderDistance.Foreground = m_brushInactive;
                lblHeaderProfile.Foreground = m_brushActive;
                lblHeaderOptions.Foreground = m_brushInactive;
                if (m_sensor != null && !m_stopProgram)
                {
                    m_sensor.startTimer(TimerType.ProfileXRecieving);
                }
            }
            if (tabControlMain.SelectedValue == tabItemOptions)
            {
                lblHeaderOptions.Background = m_gradientHeader;
                lblHeaderDistance.Foreground = m_brushInactive;
                lblHeaderProfile.Foreground = m_brushInactive;
                lblHeaderOptions.Foreground = m_brushActive;
            }
        }

        /// <summary>
        /// Subscribes to sensor events, connects and reads the threshold. On any exception the port
        /// is closed, the header handlers are detached again and m_connected stays false, which is
        /// how the caller learns the connect failed.
        /// </summary>
        public void connectionDefaults()
        {
            try
            {
                // Handlers are attached before Connect so no data raised during or right after
                // connecting is missed.
                m_sensor.OnMeasuredDataRecieve += new SensorClass.onMeasuredDataRecieve(this.m_sensor_OnMeasuredDataRecieve);
                m_sensor.OnProfileRecieve += new SensorClass.onProfileRecieve(this.m_sensor_OnProfileRecieve);
                m_sensor.Connect();
                // Polling intervals come from settings.xml, not from the sensor.
                m_sensor.MainTimerInterval = m_xmlAppConf.MainTimerValue;
                m_sensor.ProfileTImerInterval = m_xmlAppConf.ProfileTimerValue;
                lblHeaderDistance.MouseLeftButtonDown += new MouseButtonEventHandler(this.lblHeaderDistance_MouseLeftButtonDown);
                lblHeaderProfile.MouseLeftButtonDown += new MouseButtonEventHandler(this.lblHeaderProfile_MouseLeftButtonDown);
                // The sensor's threshold is read once per connect and handed to the profile graph.
                m_threshold = m_sensor.get_Threshold();
                graphProfile.Threshold = m_threshold;
                // Set last, so an exception in any earlier step leaves the flag false.
                m_connected = true;
            }
            catch (Exception)
            {
                m_sensor.Disconnect();
                disconnectionDefaults();
            }
        }

        /// <summary>
        /// Undoes the header click handlers added by connectionDefaults, so tab changes to Distance
        /// or Profile by header are blocked while disconnected.
        /// </summary>
        private void disconnectionDefaults()
        {
            lblHeaderDistance.MouseLeftButtonDown -= new MouseButtonEventHandler(this.lblHeaderDistance_MouseLeftButtonDown);
            lblHeaderProfile.MouseLeftButtonDown -= new MouseButtonEventHandler(this.lblHeaderProfile_MouseLeftButtonDown);
        }

        /// <summary>
        /// Clears min/max, the sample queue and the graph together so the three stay consistent.
        /// </summary>
        private void resetHistoryGraph()
        {
            this.resetMinMax();
            m_measuredValues.Clear();
            graphHistory.resetGraph();
        }

        /// <summary>
        /// Stops polling, then requests exactly one sample and one profile so the held screen shows
        /// fresh values drawn in the paused colour. It does nothing when no sensor exists yet, and
        /// a sensor that does not answer leaves the last values held.
        /// </summary>
        private void freeze()
        {
            if (m_sensor == null)
            {
                return;
            }
            // Set before the sensor calls, so the single sample and profile they trigger are
            // already drawn in the paused colour.
            m_stopProgram = true;
            m_sensor.stopTimer();
            // The display timer may be stopped if another tab is shown; starting it makes the held
            // value appear in red.
            this.m_measuredValue_display.Start(); 
            try
            {
                // Each call asks the sensor for one reading; any answer arrives through the normal
                // receive events, and a failure is ignored so the screen stays frozen on the last
                // values.
                m_sensor.get_Data();
                m_sensor.get_CCDProfile();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only reached while m_stopProgram is true, which freeze() sets only when m_sensor exists,
        /// so m_sensor is not null here. Polling restarts for the tab currently shown, and nothing
        /// is polled on Options.
        /// </summary>
        private void unfreeze()
        {
            m_stopProgram = false;
            this.m_measuredValue_display.Start(); 
            // Reading SelectedValue needs the UI thread, because this can be called from the
            // gesture timer's thread-pool thread.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                            () =>
                                            {
                                                if (tabControlMain.SelectedValue == tabItemDistance)
                                                {
                                                    m_sensor.startTimer(TimerType.MainReadingRecieving);
                                                }
                                                else if (tabControlMain.SelectedValue == tabItemProfile)
                                                {
                                                    m_sensor.startTimer(TimerType.ProfileXRecieving);
                                                }

                                            }));
        }

        /// <summary>
        /// Slide duration in seconds; the fade-in of the arriving tab uses m_animationFadeInSpeed.
        /// </summary>
        private double m_animationShiftSpeed = 0.3;
        private double m_animationFadeInSpeed = 0.25;
        /// <summary>
        /// Builds, but does not start, a 0.3 s storyboard that slides the given panel two screen
        /// widths left or right while fading it from 1 to 0. Callers must set m_targetTab first and
        /// call Begin; completion hands over to storyboard_Completed.
        /// </summary>
        private void animationShift(Grid _grid, AnimDirection _dir)
        {
            ThicknessAnimation animation = new ThicknessAnimation();
            animation.From = _grid.Margin;
            Thickness thickness = _grid.Margin;
            if (_dir == AnimDirection.Left)
            {
                // Two screen widths moves the panel fully out of view whatever its starting
                // margin.
                thickness.Left -= 2 * m_screenResolution.Width;
            }
            else if (_dir == AnimDirection.Right)
            {
                thickness.Left += 2 * m_screenResolution.Width;
            }
            animation.To = thickness;
            animation.Duration = TimeSpan.FromSeconds(m_animationShiftSpeed);

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 1;
            doubleAnimation.To = 0;
            doubleAnimation.Duration = TimeSpan.FromSeconds(m_animationShiftSpeed);

            m_animationShiftStoryboard = new Storyboard();
            // A new storyboard and handler are created on every call, so only the most recently
            // built one is started by the caller.
            m_animationShiftStoryboard.Completed += new EventHandler(this.storyboard_Completed);

            m_animationShiftStoryboard.Duration = TimeSpan.FromSeconds(m_animationShiftSpeed);
            m_animationShiftStoryboard.Children.Add(animation);
            m_animationShiftStoryboard.Children.Add(doubleAnimation);

            Storyboard.SetTarget(animation, _grid);
            Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.MarginProperty));
            Storyboard.SetTarget(doubleAnimation, _grid);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Grid.OpacityProperty));
        }

        /// <summary>
        /// Runs after the slide ends. It removes leftover opacity animations, prepares a fade-in
        /// for the target tab's panel, selects that tab, starts the fade, and then lets
        /// afterTabChange reset layout and restart polling.
        /// </summary>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                                    () =>
                                                                    {
                                                                        gridTabItem1.BeginAnimation(UIElement.OpacityProperty, null);
                                                                        gridTabItem2.BeginAnimation(UIElement.OpacityProperty, null);
                                                                        gridTabItem3.BeginAnimation(UIElement.OpacityProperty, null);
                                                                        switch (m_targetTab)
                                                                        {
                                                                            case TargetTab.Distance:
                                                                                
                                                                                // Set to 0 so the panel does not flash at full
                                                                                // opacity before the fade-in begins.
                                                                                gridTabItem1.Opacity = 0;
                                                                                animationFadeIn(gridTabItem1);
                                                                                tabControlMain.SelectedValue = tabItemDistance;
                                                                                break;
                                                                            case TargetTab.Profile:
                                                                                
                                                                                gridTabItem2.Opacity = 0;
                                                                                animationFadeIn(gridTabItem2);
                                                                                tabControlMain.SelectedValue = tabItemProfile;
                                                                                break;
                                                                            case TargetTab.Options:
                                                                                
                                                                                gridTabItem3.Opacity =0 ;
                                                                                animationFadeIn(gridTabItem3);
                                                                                tabControlMain.SelectedValue = tabItemOptions;
                                                                                break;
                                                                        }
                                                                      
                                                                        // m_animationFadeInStoryboard is created by the
                                                                        // animationFadeIn call in the case just taken.
                                                                        m_animationFadeInStoryboard.Begin();
                                                                        // afterTabChange sets Opacity to 1, but the running
                                                                        // fade animation takes precedence over the local
                                                                        // value until it finishes.
                                                                        afterTabChange();
                                                                        }));
        }

        /// <summary>
        /// Builds, but does not start, a storyboard fading the panel from 0 to 1 over
        /// m_animationFadeInSpeed seconds; storyboard_Completed starts it.
        /// </summary>
        private void animationFadeIn(Grid _grid)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0;
            animation.To = 1;
            animation.Duration = TimeSpan.FromSeconds(m_animationFadeInSpeed);

            m_animationFadeInStoryboard = new Storyboard();
            m_animationFadeInStoryboard.Completed += new EventHandler(this.m_animationFadeInStoryboard_Completed);

            m_animationFadeInStoryboard.Duration = TimeSpan.FromSeconds(m_animationFadeInSpeed);
            m_animationFadeInStoryboard.Children.Add(animation);

            Storyboard.SetTarget(animation, _grid);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.OpacityProperty));
        }

        /// <summary>
        /// Builds a storyboard fading the panel from 1 to 0 over m_animationFadeInSpeed seconds;
        /// like the others it must be started by the caller.
        /// </summary>
        private void animationFadeInOut(Grid _grid)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = 0;
            animation.Duration = TimeSpan.FromSeconds(m_animationFadeInSpeed);
            

            m_animationFadeInOutStoryboard = new Storyboard();
            m_animationFadeInOutStoryboard.Completed += new EventHandler(this.m_animationFadeInOutStoryboard_Completed);
            m_animationFadeInOutStoryboard.Duration = TimeSpan.FromSeconds(m_animationFadeInSpeed);
            m_animationFadeInOutStoryboard.Children.Add(animation);

            Storyboard.SetTarget(animation, _grid);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.OpacityProperty));
        }

        private void m_animationFadeInOutStoryboard_Completed(object sender, EventArgs e)
        {

        }

        private void m_animationFadeInStoryboard_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A rightward swipe moves one tab towards Distance in the order Distance, Profile,
        /// Options; on Distance there is nothing further left.
        /// </summary>
        private void handleRightShift()
        {
            if (tabControlMain.SelectedValue == tabItemDistance)
            {
                return;
            }
            if (tabControlMain.SelectedValue == tabItemProfile)
            {
                m_targetTab = TargetTab.Distance;
                animationShift(gridTabItem2, AnimDirection.Right);
                m_animationShiftStoryboard.Begin();
            }
            if (tabControlMain.SelectedValue == tabItemOptions)
            {
                m_targetTab = TargetTab.Profile;
                animationShift(gridTabItem3, AnimDirection.Right);
                m_animationShiftStoryboard.Begin();
            }
        }

        /// <summary>
        /// A leftward swipe moves one tab towards Options; on Options neither branch matches, so
        /// nothing happens.
        /// </summary>
        private void handleLeftShift()
        {
            if (tabControlMain.SelectedValue == tabItemDistance)
            {
                m_targetTab = TargetTab.Profile;
                animationShift(gridTabItem1, AnimDirection.Left);
                m_animationShiftStoryboard.Begin();
            }
            if (tabControlMain.SelectedValue == tabItemProfile)
            {
                m_targetTab = TargetTab.Options;
                animationShift(gridTabItem2, AnimDirection.Left);
                m_animationShiftStoryboard.Begin();
            }
        }

        /// <summary>
        /// Header click jumps straight to Options: the current panel slides left because Options is
        /// to the right of both other tabs.
        /// </summary>
        private void lblHeaderOptions_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tabControlMain.SelectedValue != tabItemOptions)
            {
                m_targetTab = TargetTab.Options;
                if (tabControlMain.SelectedValue == tabItemDistance)
                {
                    animationShift(gridTabItem1, AnimDirection.Left);
                }
                else if (tabControlMain.SelectedValue == tabItemProfile)
                {
                    animationShift(gridTabItem2, AnimDirection.Left);
                }
                // Guarded by the outer check, so one of the branches above has just built a fresh
                // storyboard.
                m_animationShiftStoryboard.Begin();
                
            }
        }

        /// <summary>
        /// Jumps to Profile; the panel slides left from Distance and right from Options, matching
        /// the tab order.
        /// </summary>
        private void lblHeaderProfile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tabControlMain.SelectedValue != tabItemProfile)
            {
                m_targetTab = TargetTab.Profile;
                if (tabControlMain.SelectedValue == tabItemDistance)
                {
                    animationShift(gridTabItem1, AnimDirection.Left);
                }
                else if (tabControlMain.SelectedValue == tabItemOptions)
                {
                    animationShift(gridTabItem3, AnimDirection.Right);
                }
                m_animationShiftStoryboard.Begin();
            }
        }

        /// <summary>
        /// Jumps to Distance; it is the leftmost tab, so the current panel always slides right.
        /// </summary>
        private void lblHeaderDistance_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tabControlMain.SelectedValue != tabItemDistance)
            {
                m_targetTab = TargetTab.Distance;
                if (tabControlMain.SelectedValue == tabItemProfile)
                {
                    animationShift(gridTabItem2, AnimDirection.Right);
                }
                else if (tabControlMain.SelectedValue == tabItemOptions)
                {
                    animationShift(gridTabItem3, AnimDirection.Right);
                }
                m_animationShiftStoryboard.Begin();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnMinimuze_Click(object sender, RoutedEventArgs e)
        {
            window.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Records where the contact started for swipe detection and arms the tap timer; the later
        /// mouse events from the same contact see m_stylusDownClicked and defer to the timer.
        /// </summary>
        private void tabControlMain_StylusDown(object sender, StylusDownEventArgs e)
        {
            m_tcStartPosition = e.GetPosition(this);
            m_stylusDownClicked = true;
            m_gestureTimer.Start();
        }

        /// <summary>
        /// Only Drag is recorded; any other gesture leaves m_tcGesture at its previous value.
        /// </summary>
        private void tabControlMain_StylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (e.SystemGesture == SystemGesture.Drag)
            {
                m_tcGesture = e.SystemGesture;
                m_gestureDone = true;
            }
        }

        private void tabControlMain_StylusUp(object sender, StylusEventArgs e)
        {
            Point endDrag = e.GetPosition(this);
            // A swipe needs the recorded Drag gesture and more than 100 device-independent pixels
            // of horizontal travel; e.g. start X 500, end X 650 is 150 px to the right and calls
            // handleRightShift.
            if (m_tcGesture == SystemGesture.Drag && Math.Abs(endDrag.X - m_tcStartPosition.X) > 100)
            {
                if (endDrag.X > m_tcStartPosition.X)
                {
                    handleRightShift();
                }
                else if (endDrag.X < m_tcStartPosition.X)
                {
                    handleLeftShift();
                }
            }
        }

        /// <summary>
        /// Clicking the max label resets both min and max; the labels show new values after the
        /// next sample and display tick.
        /// </summary>
        private void lblMaxValue_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.resetMinMax();
        }

        /// <summary>
        /// With a mouse the toggle happens at once; with a stylus only the flag is set, and
        /// m_gestureTimer_Elapsed toggles later unless a drag was detected.
        /// </summary>
        private void lblMeasuredValue_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_measuredValueClicked = true;
            if (!m_stylusDownClicked)
            {
                if (!m_stopProgram)
                {
                    freeze();
                }
                else
                {
                    unfreeze();
                }
            }
        }

        /// <summary>
        /// Same tap-or-defer logic as the measured value label, so either surface can pause and
        /// resume.
        /// </summary>
        private void graphProfile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_graphProfileClicked = true;
            if (!m_stylusDownClicked)
            {
                if (!m_stopProgram)
                {
                    freeze();
                }
                else
                {
                    unfreeze();
                }
            }
        }

        /// <summary>
        /// Toggles the connection. Connecting builds a new SensorClass from the typed port name and
        /// the baud rate in XML/Default.xml; connectionDefaults reports success only through
        /// m_connected.
        /// </summary>
        private void btnSerialConnect_Click(object sender, RoutedEventArgs e)
        {
            if (!m_connected)
            {
                ConnectionData connectionData = new ConnectionData(ConnectionType.Type_SERIAL, cbSerialPort.Text, m_xmlConf.BAUD_RATE);
                m_sensor = new SensorClass(connectionData);
                connectionDefaults();
                if (m_connected)
                {
                    btnSerialConnect.Content = "Disconnect";
                    // Only a successful connect saves the port, so the next start preselects a
                    // port that worked.
                    m_xmlAppConf.DefaultCom = (String)cbSerialPort.SelectedValue;
                    m_xmlAppConf.writeXML();
                }
            }
            else
            {
                // Disconnecting does not clear m_sensor, so freeze() can still be reached
                // afterwards.
                m_sensor.Disconnect();
                disconnectionDefaults();
                btnSerialConnect.Content = "Connect";
                m_connected = false;
            }
        }

        private void cbSerialPort_DropDownOpened(object sender, EventArgs e)
        {
            // Re-enumerated on each opening so ports added or removed since startup are listed.
            cbSerialPort.ItemsSource = SerialPort.GetPortNames();
        }

        private void gridKeyboard_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts the Windows on-screen keyboard for touch input; each tap launches a new
            // process.
            Process.Start("osk.exe");
        }
    }
}
