/*
 * Draws a scrolling history chart inside a Grid: a faint grid of background lines, plus a white
 * line and a gradient-filled area for a queue of integer samples. All sizes come from the explicit
 * Width and Height, so both must be set before drawing, and MaxValue and HistoryLength set the
 * vertical and horizontal scale. Each drawValues call clears every child and rebuilds the whole
 * picture, with the newest sample at the right edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace MiriLor.Components
{
    class HistoryGraph:Grid
    {
        private int m_historyLength;
        private int m_maxValue;

        private int LINE_THICKNESS = 1;
        /// <summary>
        /// Vertical blue gradient, running from top to bottom, used as the fill under the sample
        /// line.
        /// </summary>
        private LinearGradientBrush m_gradientBrush;

        public HistoryGraph():base()
        {
            #region Creacion de los colorBrushes
            m_gradientBrush = new LinearGradientBrush();
            m_gradientBrush.StartPoint = new Point(0.5, 0);
            m_gradientBrush.EndPoint = new Point(0.5, 1);
            m_gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 131, 201), 0));
            m_gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 1, 66, 177), 1));
            #endregion
        }

        #region Propiedades
        public int HistoryLength
        {
            get { return m_historyLength; }
            set { m_historyLength = value; }
        }

        public int MaxValue
        {
            get { return m_maxValue; }
            set { m_maxValue = value; }
        }

        #endregion

        #region Metodos
        
        /// <summary>
        /// Metodo para resetear el grafico
        /// </summary>
        public void resetGraph()
        {
            this.Children.Clear();
            drawBasicLines();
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

        /// <summary>
        /// Dibuja las lineas base de fondo
        /// </summary>
        public void drawBasicLines()
        {
            int horilines = 3;
            int verlines = 3;

            // Fraction of the width left after one line thickness at each edge; with Width 100
            // this is 0.98, so the four vertical lines land at x = 1, about 33.7, about 66.3 and
            // 99, keeping the outer lines inside the control.
            double realWidth = (this.Width - (LINE_THICKNESS * 2)) / this.Width;
            double realHeight = (this.Height - (LINE_THICKNESS * 2)) / this.Height;

            // The loop is inclusive, so verlines = 3 yields four lines marking three columns; the
            // horizontal loop does the same for rows.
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

        /// <summary>
        /// Dibuja en la pantalla los valores suministrados
        /// </summary>
        /// <param name="_values">Valores a dibujar</param>
        public void drawValues(Queue<int> _values)
        {
            // ElementAt enumerates the queue, so a change to the queue while it is being read
            // throws InvalidOperationException; that ends this frame, leaving whatever children
            // were already added.
            try
            {
                this.Children.Clear();
                drawBasicLines();

                double unit;
                // Pixels per sample unit; with Height 102 and MaxValue 100 this is 1, so a sample
                // of 50 is plotted at y = 102 - 1 - 50 = 51 on the white line.
                unit = (this.Height - 2) / m_maxValue;
                double horizunit;
                // Horizontal step between samples; with Width 300 and HistoryLength 33 each step
                // is 10 pixels.
                horizunit = (this.Width / (m_historyLength - 3));

                //Lienzo Blanco
                Polyline white = new Polyline();
                white.Stroke = System.Windows.Media.Brushes.White;
                white.StrokeThickness = 2;

                //Lienzo color
                Polyline color = new Polyline();
                color.Stroke = Brushes.Transparent;
                color.StrokeThickness = 0;
                color.Fill = m_gradientBrush;

                //Linea Blanca
                PointCollection whitePoints = new PointCollection();

                double horiz = 0;

                //Area de color
                PointCollection colorPoints = new PointCollection();
                // The area polygon starts at the right edge, then follows the samples leftward and
                // closes along the bottom, so its fill covers the space below the sample line.
                colorPoints.Add(new Point(this.Width, this.Height));
                colorPoints.Add(new Point(this.Width, 0));
                colorPoints.Add(new Point(this.Width, this.Height));

                // A Queue enumerates oldest first, so starting at Count - 1 takes the newest
                // sample and draws it at the right edge, moving left for older ones; index 0 is
                // not plotted.
                for (int i = _values.Count - 1; i > 0; i--)
                {
                    // The white line sits one pixel above the fill edge so it stays visible
                    // against the filled area.
                    whitePoints.Add(new Point(this.Width - horiz, this.Height - 1 - _values.ElementAt(i) * unit));
                    colorPoints.Add(new Point(this.Width - horiz, this.Height - _values.ElementAt(i) * unit));

                    horiz += horizunit;
                }

                

                // Drops to the bottom under the last plotted sample, then runs to the left corner
                // to close the filled shape.
                colorPoints.Add(new Point(this.Width - horiz, this.Height));
                colorPoints.Add(new Point(0, this.Height));

                //Agregamos los puntos
                white.Points = whitePoints;
                color.Points = colorPoints;

                this.Children.Add(white);
                this.Children.Add(color);
            }
            catch (InvalidOperationException)
            {
            }
        }//fin draw
        #endregion
    }
}
