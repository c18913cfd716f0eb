/*
 * Hit-tests a page point against one annotation's geometry. PointInThisAnnot checks the cached
 * shape groups in a fixed order: text-markup rectangles, line points, circle, square, then ink
 * strokes. It uses the first group whose fields are all set and moves to the next only when a
 * field is missing. Lines and ink go through IsPointOnLine segment by segment, circles through
 * IsPointOnEllipse and squares through IsPointOnRect, each widened by the shared tolerance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PelroDor.Pdf.Wpf;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf;
using PelroDor.Pdf.Net.Annotations;
using LantanexUI;
using HandyControl.Data;
using System.Security.RightsManagement;

namespace PdfTabPlug.PdfEditPlugs
{
    public class AnnotProxyObject
    {

        private FS_RECTF[] _textMarkupAnnotRects;
        private FS_POINTF[] _linePoints;
        private float? _lineWidth;
        private FS_RECTF? _circleRect;
        private float? _circleBorderWidth;
        private bool? _circleFill;
        private FS_RECTF? _squareRect;
        private float? _squareBorderWidth;
        private bool? _squareFill;
        private FS_POINTF[][] _inkPoints;
        private float? _inkWidth;

        /// <summary>
        /// Tolerance added around every shape so a click slightly off a thin stroke still counts,
        /// in the same page coordinates as the points.
        /// </summary>
        private float _threshold = 3f;//判定阈值

        private PdfAnnotation _annotation;
        public PdfAnnotation Annotation => _annotation;
        public bool PointInThisAnnot(FS_POINTF pagePoint)
        {
            // Text markup is checked first. If the array is set but none of its rectangles
            // contains the point, no other shape is tried.
            if(_textMarkupAnnotRects != null)
            {
                if(_textMarkupAnnotRects.Any(p => p.Contains(pagePoint)))
                {
                    return true;
                }
            }
            else if(_linePoints!= null && _lineWidth!= null)
            {
                try
                {
                    
                    // Treats the points as a polyline and tests each consecutive pair as one
                    // segment. Fewer than two points means no segment and a miss, and exceptions
                    // fall through to false.
                    for (int i = 0; i < _linePoints.Length-1; i++)
                    {
                        if (IsPointOnLine(pagePoint,_linePoints[i],_linePoints[i+1],_lineWidth.Value,_threshold))
                        {
                            return true;
                        }
                    }
                }
                catch
                {

                }
            }
            else if(_circleRect != null && _circleBorderWidth != null && _circleFill!= null)
            {
                if(IsPointOnEllipse(pagePoint,_circleRect.Value,_circleBorderWidth.Value,_threshold,_circleFill.Value))
                {
                    return true;
                }
            }
            else if(_squareRect != null && _squareBorderWidth != null && _squareFill != null)
            {
                if (IsPointOnRect(pagePoint, _squareRect.Value, _squareBorderWidth.Value, _threshold, _squareFill.Value))
                {
                    return true;
                }
            }
            else if(_inkPoints != null && _inkWidth != null)
            {
                try
                {

                    // Each stroke is tested on its own, so no segment joins one stroke's end to
                    // the next stroke's start.
                    foreach (var points in _inkPoints)
                    {
                        for (int i = 0; i < points.Length - 1; i++)
                        {
                            if (IsPointOnLine(pagePoint, points[i], points[i + 1], _inkWidth.Value, _threshold))
                            {
                                return true;
                            }
                        }
                    }
                    
                }
                catch
                {

                }
            }
            return false;
        }

        //点在线上的判定
        public bool IsPointOnLine(FS_POINTF point, FS_POINTF lineStart, FS_POINTF lineEnd, float lineWidth,float threshold)
        {
            //先用向量判断point是否在lineStart和lineEnd的线段范围内
            //首先计算向量
            float lineStartPointLength = point.X - lineStart.X;
            float lineStartPointWidth = point.Y - lineStart.Y;
            float lineStartEndLength = lineEnd.X - lineStart.X;
            float lineStartEndPointWidth = lineEnd.Y - lineStart.Y;

            // Comparing the dot product with the squared length tells whether the point's
            // projection lands between the ends. Example: for segment (0,0)-(10,0), point (12,0)
            // gives 120 > 100, a miss even within tolerance of the end.
            float dotProduct = lineStartPointLength * lineStartEndLength + lineStartPointWidth * lineStartEndPointWidth;
            float lineStartEndLengthSquared = lineStartEndLength * lineStartEndLength + lineStartEndPointWidth * lineStartEndPointWidth;

            bool isOnLine = true;
            //如果不在线段范围内，标记为不在线上
            if (dotProduct < 0 || dotProduct > lineStartEndLengthSquared)
            {
                isOnLine = false;
            }


            //如果在直线上,在进行下一层判定，判断点线距离是否过大，如果距离较大，则认为不在线上

            if (isOnLine)
            {
                if (lineStartEndLengthSquared != 0f)
                {
                    // Example: with line width 2 and threshold 3, point (5,3) gives ratio 0.5 and
                    // nearest point (5,0). The distance 3 is at most 1 + 3, so it is a hit.
                    float ratio = dotProduct / lineStartEndLengthSquared;
                    float closestX = lineStart.X + ratio * lineStartEndLength;
                    float closestY = lineStart.Y + ratio * lineStartEndPointWidth;

                    return (float)Math.Sqrt((point.X - closestX) * (point.X - closestX) + (point.Y - closestY) * (point.Y - closestY)) <= lineWidth / 2 + threshold;
                }
                else
                {
                    return (float)Math.Sqrt((point.X - lineStart.X) * (point.X - lineStart.X) + (point.Y - lineStart.Y) * (point.Y - lineStart.Y)) <= lineWidth / 2 + threshold;
                }
            }
            return false;//不在直线上
        }

        //点在椭圆上的判定
        public bool IsPointOnEllipse(FS_POINTF point, FS_RECTF rect, float lineWidth,float threshold, bool isFillBackground)
        {
            //椭圆经验公式：(x - center.X)^2 / a^2 + (y - center.Y)^2 / b^2 = 1
            //假设在阈值外是不在椭圆内的，如果都不在阈值内，确认为点不在椭圆上
            float centerX = rect.left + rect.Width / 2;
            float centerY = rect.bottom + rect.Height / 2;
            // The outer ellipse grows the half-axes by the threshold, and a point outside it
            // misses whatever the fill. Example: a 20 by 20 rect at left 0, bottom 0 with
            // threshold 3 gives center (10,10) and a = b = 13.
            float a = rect.Width / 2 + threshold;
            float b = rect.Height / 2 + threshold;

            if (Math.Pow(point.X - centerX, 2) / Math.Pow(a, 2) + Math.Pow(point.Y - centerY, 2) / Math.Pow(b, 2) > 1)
            {
                return false;
            }

            if (isFillBackground)//背景填充，点在阈值内即返回true
            {
                return true;
            }

            //狭义椭圆公式
            float centerX2 = rect.left + rect.Width / 2;
            float centerY2 = rect.bottom + rect.Height / 2;
            // Unfilled shapes hit only between the outer ellipse and one shrunk by line width plus
            // threshold. With line width 2, a2 = b2 = 5, so the center gives 0 (a miss) and (10,0)
            // gives 4, a hit.
            float a2 = rect.Width / 2 - lineWidth - threshold;
            float b2 = rect.Height / 2 - lineWidth - threshold;

            if (Math.Pow(point.X - centerX2, 2) / Math.Pow(a2, 2) + Math.Pow(point.Y - centerY2, 2) / Math.Pow(b2, 2) >= 1)
            {
                return true;
            }
            return false;
        }

        //点在矩形上的判定
        public bool IsPointOnRect(FS_POINTF point, FS_RECTF rect, float lineWidth,float threshold, bool isFillBackground)
        {
            //外部矩形矩形判定
            if (!rect.GetSurroundingRect(threshold).Contains(point))
            {
                return false;
            }

            if (isFillBackground)//背景填充，点在阈值内即返回true
            {
                return true;
            }


            //在阈值内，进入里层矩形判定
            float lineWidthHaof = lineWidth + threshold;
            // If the border band fills the rectangle, every point that passed the outer test hits.
            // Example: width 8, line width 2 and threshold 3 give a band of 5, and 8 ≤ 10.
            if (rect.Width <= lineWidthHaof * 2 || rect.Height <= lineWidthHaof * 2)//矩形过窄，边框覆盖整个矩形
            {
                return true;
            }

            

            // Otherwise a hit is any point outside the rectangle that GetSurroundingRect gives for
            // the negated band width.
            if(!rect.GetSurroundingRect(-lineWidthHaof).Contains(point))
            {
                return true;
            }
            return false;
        }
    }

}
