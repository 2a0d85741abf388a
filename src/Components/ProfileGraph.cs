/*
 * Draws a sensor profile as one polyline over a dark background, with a faint grid and a
 * horizontal threshold marker. Samples are bytes scaled against a fixed full scale of 255 and
 * spread evenly across the explicit Width. drawValues clears the children and redraws grid,
 * threshold and profile on every call, so Threshold and DrawRed must be set before the call to
 * take effect.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace MiriLor.Components
{
    class ProfileGraph:Grid
    {
        private bool m_drawRed;
        private int m_threshold;

        private int LINE_THICKNESS = 1;
        private int MAX_VALUE = 255;

        /// <summary>
        /// Semi-transparent red stroke used for the profile when DrawRed is true.
        /// </summary>
        SolidColorBrush m_pausedColor = new SolidColorBrush(Color.FromArgb(200, 191, 48, 48));

        public ProfileGraph()
        {
            this.Background =new SolidColorBrush (Color.FromArgb(255, 14, 14, 14));
        }

        //Metodo para dibujar una linea de base
        private Line drawBackLine_graphHistory(double _X1, double _Y1, double _X2, double _Y2)
        {
            Line line = new Line();// Creo nueva linea
            line.Stroke = Brushes.White;// Pinto con QUE COLOR
            line.Opacity = 0.25;
            line.StrokeThickness = LINE_THICKNESS;//GROSOR
            line.X1 = _X1;
            line.X2 = _X2;
            line.Y1 = _Y1;
            line.Y2 = _Y2;
            return line;
        }//final

        #region Propierties
        public int Threshold
        {
            set { m_threshold = value; }
        }

        public bool DrawRed
        {
            get { return m_drawRed; }
            set { m_drawRed = value; }
        }
        #endregion

        /// <summary>
        /// Dibuja las lineas base de fondo
        /// </summary>
        public void drawBasicLines()
        {
            // The inclusive loops give five horizontal lines (four rows) and four vertical lines
            // (three columns), each inset by one line thickness.
            int horilines = 4;
            int verlines = 3;

            double realWidth = (this.Width - (LINE_THICKNESS * 2)) / this.Width;
            double realHeight = (this.Height - (LINE_THICKNESS * 2)) / this.Height;

            for (Int32 x = 0; x <= verlines; x++)
            {
                double veri = (this.Width / verlines) * x * realWidth + LINE_THICKNESS;
                this.Children.Add(drawBackLine_graphHistory(veri, 0, veri, this.Height));
            }


            for (Int32 y = 0; y <= horilines; y++)
            {
                double horiz = (this.Height / horilines) * y * realHeight + LINE_THICKNESS;
                this.Children.Add(drawBackLine_graphHistory(0, horiz, this.Width, horiz));
            }

        }//fin drawBase

        public void drawThreshold()
        {
            Line threshold = new Line();
            threshold.Stroke = Brushes.DodgerBlue;
            threshold.StrokeThickness = 2;
            threshold.X1 = 0;
            threshold.X1 = this.Width;
            // Maps the 0–255 threshold to a y position measured up from the bottom; with Height
            // 255, a threshold of 100 sits at y = 155.
            threshold.Y1 = threshold.Y2 = this.Height - (m_threshold * this.Height / MAX_VALUE);

            this.Children.Add(threshold);
        }

        /// <summary>
        /// Dibuja en la pantalla los valores suministrados
        /// </summary>
        /// <param name="_profile">Valores a dibujar</param>
        public void drawValues(byte[] _profile)
        {
            this.Children.Clear();
            drawBasicLines();
            drawThreshold();

            // Even spacing so the whole profile fits the width; for example, 1604 samples across a
            // Width of 802 gives 0.5 pixels per sample.
            double horizontalMultiplier = this.Width / _profile.Length;
            // Pixels per byte value: a byte of 255 reaches the top edge and 0 sits on the bottom.
            double verticalMultipliers = this.Height / MAX_VALUE;


            double horizontalGap = 0;
            Polyline line= new Polyline();
            
            if (!m_drawRed)
            {
                line.Stroke = Brushes.White;
            }
            else
            {
                line.Stroke = m_pausedColor ;
            }
            line.StrokeThickness = 1;

            PointCollection points = new PointCollection();

            for (int i = 0; i < _profile.Length; i++)
            {
                points.Add(new Point(horizontalGap, this.Height - (_profile[i] * verticalMultipliers)));
                horizontalGap += horizontalMultiplier;
            }

            line.Points = points;

            this.Children.Add(line);
            
        }//fin draw
    }
}
