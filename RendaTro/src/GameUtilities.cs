/*
 * Static helpers for an XNA game: random values and positions drawn from one shared Random,
 * sprite-batch drawing of tiled textures, outlines and centered text, vector and angle math,
 * conversion between the eight handled Direction6 values, degrees and XZ velocities, binary read
 * and write of points, rectangles and vectors, and a form-encoded HTTP POST. Most methods work
 * only on their arguments. A few static scratch values are shared: stTmpRect is rewritten by every
 * line-drawing call, mTmpV2 by every text measurement, and sqrtApproximator by every SqrtApprox
 * call, which the FastNormalizeVector overloads use. The direction code builds on SignedAngle and
 * DegreeFromDirection, which measure from Vector2XY0.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Security;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Runtime.InteropServices;


// XNA INCLUDES
using XVector2 = Microsoft.Xna.Framework.Vector2;
using XVector3 = Microsoft.Xna.Framework.Vector3;
using XVector4 = Microsoft.Xna.Framework.Vector4;
using XMatrix = Microsoft.Xna.Framework.Matrix;
using XColor = Microsoft.Xna.Framework.Color;
using XPoint = Microsoft.Xna.Framework.Point;
using XRectangle = Microsoft.Xna.Framework.Rectangle;
using XMathHelper = Microsoft.Xna.Framework.MathHelper;
using Direction6 = RendaTro.GameModel.Direction6;


namespace RendaTro
{
    /// <summary>
    /// Description of GameUtilities.
    /// </summary>
    /// 


    /// <summary>
    /// Change Game Utility class to a static class. The static class can be referenced in any class, also does not require an 
    /// instance of the class to exist to use it methods. XNA has some static classes that behave this way.
    /// 
    /// Put 6/28/2011
    /// </summary>
    public static class GameUtilities
    {
        #region SHARED STATIC VARS
        // Shared Random object used by all random helpers.
        public static Random Rand = new Random();
        #endregion

        #region TEMP SHARED TEMP VARS
        // to prevent constant allocations to create a rect 
        private static XRectangle stTmpRect;
        /// <summary>
        /// Scratch holder for the size returned by SpriteFont.MeasureString; each text-placement
        /// helper overwrites it before reading it, so no value carries over between calls.
        /// </summary>
        private static XVector2 mTmpV2, mTmpV2_2;
        #endregion

        #region UNSAFE CODE CALL EXTERNAL
        /// <summary>
        /// Sequential layout keeps the fields in the order of the Win32 MSG structure that
        /// PeekMessage fills in; reordering or retyping them breaks the marshalled copy.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PeekMsg
        {
            public IntPtr hWnd;
            public uint msg;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public System.Drawing.Point p;
        }
        /// <summary>
        /// Win32 PeekMessage from User32; with a null window handle and a 0 to 0 filter range it
        /// looks at any message for the calling thread.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        public static extern bool PeekMessage(out PeekMsg msg, IntPtr hWnd,
                               uint messageFilterMin, uint messageFilterMax, uint flags);

        /// <summary>
        /// True while the calling thread's message queue is empty, so a render loop can keep
        /// drawing until a window message arrives. Flags 0 is PM_NOREMOVE, so a waiting message is
        /// only looked at and stays queued for the normal message pump.
        /// </summary>
        public static bool AppStillIdle
        {
            get
            {
                PeekMsg msg;
                return !PeekMessage(out msg, IntPtr.Zero, 0, 0, 0);
            }
        }
        #endregion

        #region STRING NAME HELPERS
        // I use this a lot
        public static string RemoveLineBreaks(this string lines)
        {
            // Removes every carriage return and line feed without inserting a space, so "a\r\nb"
            // becomes "ab". As an extension method it can be invoked on a null string, and then
            // Replace throws NullReferenceException.
            return lines.Replace("\r", "").Replace("\n", "");
        }
 

        /// <summary>
        /// remove any characters that are not within the visible ascii range
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string SafeNameString(string s)
        {
            // Keeps only characters with codes 32 to 122, space through lowercase 'z', in their
            // original order; '{', '|', '}', '~', control characters and every non-ASCII character
            // are dropped, so "Zoë_1" gives "Zo_1". The builder is sized to the input length,
            // which the result can never exceed.
            StringBuilder sb = new StringBuilder(s.Length); // preallocate 

            for (int i = 0; i < s.Length; ++i)
            {
                if (s[i] >= 32 && s[i] <= 122)
                    sb.Append(s[i]);
            }

            return sb.ToString();
        }
        #endregion

        #region RECTANGLE GEN + HELPERS
        /// <summary>
        /// Fills r with a rectangle at the origin sized to the texture; a null texture gives an
        /// all-zero rectangle instead of throwing. r is filled in place so a caller can reuse one
        /// rectangle.
        /// </summary>
        public static void CreateRectangleFromTexture(Microsoft.Xna.Framework.Graphics.Texture2D t, ref XRectangle r)
        {
            if (t == null)
            {
                r.X = r.Y = r.Width = r.Height = 0;
                return;
            }

            r.X = r.Y = 0;
            r.Width = t.Width;
            r.Height = t.Height;
        }

        /// <summary>
        /// Centers r in a width by height area at the origin and keeps r's own size. Integer
        /// division truncates toward zero: width 800 with r.Width 101 gives X = 349. If r is larger
        /// than the area, the offset is negative.
        /// </summary>
        public static void CreateCenteredRect(int width, int height, ref XRectangle r)
        {
            r.X = (width - r.Width) / 2;
            r.Y = (height - r.Height) / 2;
        }

        /// <summary>
        /// Same centering as CreateCenteredRect but only X changes; Y keeps its value.
        /// </summary>
        public static void CreateHorizontalCenteredRect(int width, ref XRectangle r)
        {
            r.X = (width - r.Width) / 2;
        }
        #endregion

        #region RECTANGLE COLLECTION ANALYTICS
        /// <summary>
        /// Smallest left edge among the rectangles, or 0 for an empty list; a null list throws.
        /// FindMaxRight, FindMinY and FindMaxBottom follow the same pattern, so together they give
        /// the bounding box of the list.
        /// </summary>
        public static int FindMinX(List<XRectangle> rects)
        {
            if (rects.Count == 0)
                return 0;
            int curX = int.MaxValue;

            foreach (XRectangle r in rects)
            {
                if (r.X < curX)
                    curX = r.X;
            }

            return curX;
        }

        /// <summary>
        /// Right is X + Width, one past the last column, so the result is the exclusive right edge
        /// of the union. Starting at int.MinValue lets negative edges win.
        /// </summary>
        public static int FindMaxRight(List<XRectangle> rects)
        {
            if (rects.Count == 0)
                return 0;
            int curX = int.MinValue;

            foreach (XRectangle r in rects)
            {
                if (r.Right > curX)
                    curX = r.Right;
            }

            return curX;
        }

        /// <summary>
        /// An empty list returns 0, which cannot be told apart from a real minimum of 0.
        /// </summary>
        public static int FindMinY(List<XRectangle> rects)
        {
            if (rects.Count == 0)
                return 0;

            int curY = int.MaxValue;

            foreach (XRectangle r in rects)
            {
                if (r.Y < curY)
                    curY = r.Y;
            }

            return curY;
        }

        /// <summary>
        /// Bottom is Y + Height, the exclusive lower edge; an empty list returns 0 like the other
        /// three finders.
        /// </summary>
        public static int FindMaxBottom(List<XRectangle> rects)
        {
            if (rects.Count == 0)
                return 0;

            int curY = int.MinValue;

            foreach (XRectangle r in rects)
            {
                if (r.Bottom > curY)
                    curY = r.Bottom;
            }

            return curY;
        }

        #endregion

        #region RANDOM & MATH HELPERS
        /// <summary>
        /// Random.Next excludes its upper bound, so this yields 0 or 1 with equal odds.
        /// </summary>
        public static int Random5050
        {
            get
            {
                return Rand.Next(0, 2); 
            }
        }

        /// <summary>
        /// Each read draws a fresh value from the shared Random; true when that value is 0.
        /// </summary>
        public static bool RandomBool5050
        {
            get
            {
                return Rand.Next(0, 2) == 0; // 0 or 1
            }
        }

        // random posistions inside R x Z from originalPosition
        public static XVector3 RandomPosAroundVector3XZ(XVector3 position, float r)
        {
            // Offsets X and Z independently within plus or minus r, so points fill a square, not a
            // circle. Y of the result is always 0 whatever the input Y.
            return new XVector3(position.X + RandomFloat(-r, r), 0, position.Z + RandomFloat(-r, r));
        }

        /// <summary>
        /// In-place variant: unlike the returning overload, it leaves position.Y as it was.
        /// </summary>
        public static void RandomPosAroundVector3XZ(ref XVector3 position, float r)
        {
            position.X = position.X + RandomFloat(-r, r);
            position.Z = position.Z + RandomFloat(-r, r);
        }

        // Random color with given alpha value
        public static XColor RandomColorAlpha(XColor color, float minAlpha, float maxAlpha)
        {
            // minAlpha and maxAlpha are fractions of full opacity; the drawn value is scaled by
            // 255 and truncated, so 0.5 gives alpha 127. R, G and B are copied unchanged.
            return new XColor(color.R, color.G, color.B, (byte)(255 * RandomFloat(minAlpha, maxAlpha)));
        }

        public static XVector2 RandomVector2(XVector2 min, XVector2 max)
        {
            // Each axis is drawn separately from its own range, giving a uniform point in the
            // axis-aligned box between min and max.
            float randomX = RandomFloat(min.X, max.X);
            float randomY = RandomFloat(min.Y, max.Y);
            return new XVector2(randomX, randomY);
        }

        public static XVector2 RandomPosInBounds(XRectangle bounds)
        {
            // Uses Right and Bottom as the upper ends, which RandomFloat never quite reaches.
            float randomX = RandomFloat(bounds.Left, bounds.Right);
            float randomY = RandomFloat(bounds.Top, bounds.Bottom);
            return new XVector2(randomX, randomY);
        }

        public static XPoint RandomPointInBounds(XRectangle bounds)
        {
            // Random.Next excludes its upper bound, so the point never lies on Right or Bottom. A
            // zero width or height returns Left or Top, and a negative size makes Next throw
            // ArgumentOutOfRangeException.
            int randomX = Rand.Next(bounds.Left, bounds.Right);
            int randomY = Rand.Next(bounds.Top, bounds.Bottom);
            return new XPoint(randomX, randomY);
        }

        public static XVector3 RandomPosAroundPoint(XVector3 center, float radius)
        {
            // Each axis varies independently, so the point lies in a cube of side 2 * radius and
            // can be up to radius times the square root of 3 from the center.
            float randomX = RandomFloat(center.X - radius, center.X + radius);
            float randomY = RandomFloat(center.Y - radius, center.Y + radius);
            float randomZ = RandomFloat(center.Z - radius, center.Z + radius);
            return new XVector3(randomX, randomY, randomZ);
        }

        public static XVector2 RandomPosAroundPoint(XVector2 center, float radius)
        {
            // 2D form: a square of side 2 * radius around center.
            float randomX = RandomFloat(center.X - radius, center.X + radius);
            float randomY = RandomFloat(center.Y - radius, center.Y + radius);
            return new XVector2(randomX, randomY);
        }

        public static XVector3 RandomPosAroundPoint_InsideBounds(XVector3 center, float radius, XRectangle bounds)
        {
            // The rectangle's Y axis stands for world Z here: Z is clamped to Top and Bottom
            // below.
            float randomX = RandomFloat(center.X - radius, center.X + radius);
            // Y is not taken from center; it is a tiny height in [0, 0.01).
            float randomY = RandomFloat(0, 0.01f);
            float randomZ = RandomFloat(center.Z - radius, center.Z + radius);

            // X and Z are clamped into the bounds after they are drawn, so points near an edge
            // pile up on that edge instead of being drawn again.
            if (randomX < bounds.Left)
                randomX = bounds.Left;
            if (randomZ < bounds.Top)
                randomZ = bounds.Top;
            if (randomX > bounds.Right)
                randomX = bounds.Right;
            if (randomZ > bounds.Bottom)
                randomZ = bounds.Bottom;

            return new XVector3(randomX, randomY, randomZ);
        }

        /// <summary>
        /// Rejection sampling: positions are drawn, with X and Z clamped into the bounds, until one
        /// is at least minDistanceToCenter away. The loop never ends if minDistanceToCenter exceeds
        /// the farthest reachable point, at most about radius times the square root of 2 on XZ.
        /// </summary>
        public static XVector3 RandomPosAroundPoint_InsideBounds_MinDistance(XVector3 center, float radius, XRectangle bounds, float minDistanceToCenter)
        {
            XVector3 pos = XVector3.Zero;
            do
            {
                pos.X = RandomFloat(center.X - radius, center.X + radius);
                pos.Y = RandomFloat(0, 0.01f);
                pos.Z = RandomFloat(center.Z - radius, center.Z + radius);
                // Clamping happens before the distance test, so a candidate far enough before
                // clamping can still be rejected after it. The test is full 3D distance and
                // includes center.Y while pos.Y stays near 0, so a center high above that plane
                // passes at once.
                pos.X = XMathHelper.Clamp(pos.X, bounds.Left, bounds.Right);
                pos.Z = XMathHelper.Clamp(pos.Z, bounds.Top, bounds.Bottom);
            } while (XVector3.Distance(pos, center) < minDistanceToCenter);

            return pos;
        }

        /// <summary>
        /// Thin wrapper over RandomFloat; the range passes through unchanged, with no wrapping into
        /// 0 to 360.
        /// </summary>
        public static float RandomRotationDegree(float min, float max)
        {
            return RandomFloat(min, max);
        }

        public static float RandomRotationDegree()
        {
            // Draws from [0, 360), so 360 itself is never returned.
            return RandomFloat(0, 360);
        }

        /// <summary>
        /// Generate a random float between the two numbers
        /// </summary>
        /// <param name="min">The left range bound</param>
        /// <param name="max">The right range bound</param>
        /// <returns>Returns a random float between the left and right bounds.</returns>
        public static float RandomFloat(float min, float max)
        {
            // NextDouble is in [0, 1), so the result lies in [min, max): min 2 and max 6 with a
            // draw of 0.25 give 3. If min > max the same formula yields a value in (max, min], and
            // equal bounds return min.
            return min + (float)Rand.NextDouble() * (max - min);
        }

        public static double RandomDouble(double min, double max)
        {
            // Double-precision counterpart of RandomFloat with the same half-open range.
            return min + (Rand.NextDouble() * (max - min));
        }
        #endregion

        #region INTERFACE DRAWING
        /// <summary>
        /// Tiles img across destRect from its top-left corner and clips the last column and row by
        /// drawing only the top-left part of the texture. Example: a 100 x 70 target and a 32 x 32
        /// image give 3 x 2 full tiles, a 6-pixel-high bottom strip of 3 tiles, a 4-pixel-wide
        /// right strip of 2 tiles and one 4 x 6 corner. A zero-sized texture makes the divisions
        /// throw.
        /// </summary>
        public static void FillRectangleWithImagePattern(Microsoft.Xna.Framework.Graphics.Texture2D img, XRectangle destRect, 
                                                         Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, 
                                                         XColor modulateColor)
        {
            // destR and srcR are reused by all passes, and each pass resets only the fields it
            // needs, so the order of the passes matters: the bottom strip relies on destR.Width
            // still being img.Width.
            XRectangle destR = new XRectangle(0, 0, img.Width, img.Height);
            XRectangle srcR = new XRectangle(0, 0, img.Width, img.Height);

            int numFullTilesColumns = destRect.Width / img.Width;
            int numFullTilesRows    = destRect.Height / img.Height;

            int numPixelsRemainderWidth = destRect.Width % img.Width;
            int numPixelsRemainderHeight = destRect.Height % img.Height;

            // draw first all the full tiles
            for (int col = 0; col < numFullTilesColumns; ++col)
            {
                for (int row = 0; row < numFullTilesRows; ++row)
                {
                    destR.X = col * img.Width + destRect.X;
                    destR.Y = row * img.Height + destRect.Y;
                    spriteBatch.Draw(img, destR, srcR, modulateColor);
                }
            }

            // handle the height remainders
            if (numPixelsRemainderHeight != 0)
            {
                // Bottom strip: each tile is a full-width slice of the texture's top rows, because
                // destR.Width still holds img.Width from the full-tile pass.
                destR.Y = numFullTilesRows * img.Height + destRect.Y;
                destR.Height = numPixelsRemainderHeight;
                srcR.Y = 0;
                srcR.Height = numPixelsRemainderHeight;

                for (int col = 0; col < numFullTilesColumns; ++col)
                {
                    destR.X = col * img.Width + destRect.X;
                    spriteBatch.Draw(img, destR, srcR, modulateColor);
                }
            }

            // handle the width remainders
            if (numPixelsRemainderWidth != 0)
            {
                // Right strip: Height is set back to the full image height because the
                // bottom-strip pass shrank it.
                destR.X = numFullTilesColumns * img.Width + destRect.X;
                destR.Width = numPixelsRemainderWidth;
                destR.Height = img.Height;

                srcR.Y = 0;
                srcR.Width = numPixelsRemainderWidth;
                srcR.Height = img.Height;

                for (int row = 0; row < numFullTilesRows; ++row)
                {
                    destR.Y = row * img.Height + destRect.Y;
                    spriteBatch.Draw(img, destR, srcR, modulateColor);
                }
            }

            // draw the small corner tile, if the dimensions of the destination rectangle are not multiples of image sizes
            if (numPixelsRemainderWidth != 0 && numPixelsRemainderHeight != 0)
            {
                destR.X = numFullTilesColumns * img.Width + destRect.X;
                destR.Y = numFullTilesRows * img.Height + destRect.Y;
                destR.Width = numPixelsRemainderWidth;
                destR.Height = numPixelsRemainderHeight;

                srcR.Width = numPixelsRemainderWidth;
                srcR.Height = numPixelsRemainderHeight;
                spriteBatch.Draw(img, destR, srcR, modulateColor);
            }
        }

        /// <summary>
        /// Outlines rect with four 1-pixel lines by stretching whitePixel, so col alone sets the
        /// color. The bottom and right lines sit at rect.Bottom and rect.Right, which XNA places
        /// one pixel past the last row and column inside the rectangle. The vertical lines run from
        /// Top + 1 up to, but not including, Bottom.
        /// </summary>
        public static void DrawRect1Pixel(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D whitePixel, 
                                          XRectangle rect, XColor col)
        {
            // r1 ---------- r2 
            // |              |
            // r3 ---------- r4

            DrawHorizontalLine1Pixel(spriteBatch, whitePixel, rect.Left, rect.Right, rect.Y, col);
            DrawHorizontalLine1Pixel(spriteBatch, whitePixel, rect.Left, rect.Right, rect.Bottom, col);
            DrawVerticalLine1Pixel(spriteBatch, whitePixel, rect.Top + 1, rect.Bottom, rect.X, col);
            DrawVerticalLine1Pixel(spriteBatch, whitePixel, rect.Top + 1, rect.Bottom, rect.Right, col);
        }

        /// <summary>
        /// Stretches the texture over a 1-pixel-high rectangle from x1 up to but not including x2;
        /// x2 below x1 gives a negative width. It fills the shared stTmpRect instead of creating a
        /// rectangle, and every line helper overwrites that field.
        /// </summary>
        public static void DrawHorizontalLine1Pixel(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D whitePixel, 
                                                    int x1, int x2, int y, XColor col)
        {
            stTmpRect.Y = y;
            stTmpRect.Height = 1;
            stTmpRect.X = x1;
            stTmpRect.Width = x2 - x1;
            spriteBatch.Draw(whitePixel, stTmpRect, col);
        }

        public static void DrawHorizontalLine1Pixel(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D whitePixel, 
                                                    float x1, float x2, float y, XColor col)
        {
            // The float overload truncates each coordinate toward zero before subtracting: x1 1.7
            // and x2 5.2 give X 1 and width 4.
            stTmpRect.Y = (int)y;
            stTmpRect.Height = 1;
            stTmpRect.X = (int)x1;
            stTmpRect.Width = (int)x2 - (int)x1;
            spriteBatch.Draw(whitePixel, stTmpRect, col);
        }

        /// <summary>
        /// Like DrawHorizontalLine1Pixel, but brushSz rows thick, growing downward from y.
        /// </summary>
        public static void DrawHorizontalLineXPixel(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D whitePixel, 
                                                    int x1, int x2, int y, XColor col, int brushSz)
        {
            stTmpRect.Y = y;
            stTmpRect.Height = brushSz;
            stTmpRect.X = x1;
            stTmpRect.Width = x2 - x1;
            spriteBatch.Draw(whitePixel, stTmpRect, col);
        }

        /// <summary>
        /// brushSz columns wide, growing right from x; the span runs from y1 up to but not
        /// including y2.
        /// </summary>
        public static void DrawVerticalLineXPixel(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D whitePixel, 
                                                  int y1, int y2, int x, XColor col, int brushSz)
        {
            stTmpRect.X = x;
            stTmpRect.Width = brushSz;
            stTmpRect.Y = y1;
            stTmpRect.Height = y2 - y1;
            spriteBatch.Draw(whitePixel, stTmpRect, col);
        }

        /// <summary>
        /// 1-pixel vertical counterpart of DrawHorizontalLine1Pixel; y2 is exclusive.
        /// </summary>
        public static void DrawVerticalLine1Pixel(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D whitePixel, 
                                                  int y1, int y2, int x, XColor col)
        {
            stTmpRect.X = x;
            stTmpRect.Width = 1;
            stTmpRect.Y = y1;
            stTmpRect.Height = y2 - y1;
            spriteBatch.Draw(whitePixel, stTmpRect, col);
        }
        #endregion
        #region STRING DRAWING HELPERS
        /// <summary>
        /// Returns the draw position that centers text both ways in bounds. Fractional pixels are
        /// kept: a 101-pixel-wide string in a 200-wide box at X 0 gives X 49.5. Text larger than
        /// bounds gets a position left of or above it. bounds is not changed.
        /// </summary>
        public static XVector2 Create_H_V_Centered(Microsoft.Xna.Framework.Graphics.SpriteFont font, string text, ref XRectangle bounds)
        {
            mTmpV2 = font.MeasureString(text);
            XVector2 res = XVector2.Zero;
            res.X = bounds.X + (bounds.Width - mTmpV2.X) / 2;
            res.Y = bounds.Y + (bounds.Height - mTmpV2.Y) / 2;
            return res;
        }

        /// <summary>
        /// Text starts at the left edge of bounds with no padding; only Y is centered.
        /// </summary>
        public static XVector2 Create_HLeft_VCentered(Microsoft.Xna.Framework.Graphics.SpriteFont font, string text, ref XRectangle bounds)
        {
            mTmpV2 = font.MeasureString(text);
            XVector2 res = XVector2.Zero;
            res.X = bounds.X;
            res.Y = bounds.Y + (bounds.Height - mTmpV2.Y) / 2;
            return res;
        }
        #endregion

        #region INTERFACE MATH + COLLISION
        /// <summary>
        /// Inclusive on both sides: a point exactly on a face counts as inside.
        /// </summary>
        public static bool PointInsideBoundingBox(XVector3 point, Microsoft.Xna.Framework.BoundingBox box)
        {
            if (point.X < box.Min.X)
                return false;
            if (point.Y < box.Min.Y)
                return false;
            if (point.Z < box.Min.Z)
                return false;

            if (point.X > box.Max.X)
                return false;
            if (point.Y > box.Max.Y)
                return false;
            if (point.Z > box.Max.Z)
                return false;

            return true;
        }

        public static bool PointInsideSphere(XVector3 point, XVector3 sphereCenter, float sphereRadius)
        {
            // Strict comparison, so a point exactly on the surface is outside; Length takes a
            // square root on each call.
            return (point - sphereCenter).Length() < sphereRadius;
        }



        /// <summary>
        /// Clamps v to [0, 1]; NaN fails both comparisons and is returned as NaN.
        /// </summary>
        public static float SafeRange01(float v)
        {
            if (v < 0)
                return 0;

            if (v > 1.0f)
                return 1.0f;

            return v;
        }

        /// <summary>
        /// One shared instance holds the bits between writing the input and reading the result
        /// within each SqrtApprox call.
        /// </summary>
        private static SquareRootApproximator sqrtApproximator = new SquareRootApproximator();

        /// <summary>
        /// Explicit layout puts x and n at the same offset, so writing the float and reading the
        /// int reinterprets its IEEE 754 bits without conversion.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct SquareRootApproximator
        {
            [FieldOffset(0)]
            public float x;
            [FieldOffset(0)]
            public int n;

            /// <summary>
            /// Halves the float's exponent directly in its bit pattern: subtracting 2^23 lowers the
            /// exponent by one, the shift halves exponent and mantissa bits together, and adding
            /// 2^29 restores the bias. 4.0 is exact: 0x40800000 becomes 0x40000000, which is 2.0.
            /// For 2.0 the result is 1.5 against a true 1.414, so errors of several percent occur.
            /// </summary>
            public float ApproximateSquareRoot()
            {
                n -= 1 << 23; /* subtract 2^23 from n */
                n >>= 1;      /* divide n by two */
                n += 1 << 29; /* add 1/2 of 2^23 to n */
                return x;
            }
        }

        /// <summary>
        /// The value is copied into the overlay struct, and the method mutates it in place, which
        /// works because sqrtApproximator is a non-readonly static field. An input of 0 returns
        /// about 8e-20 rather than 0.
        /// </summary>
        public static float SqrtApprox(float value)
        {
            sqrtApproximator.x = value;
            return sqrtApproximator.ApproximateSquareRoot();
        }

        /// <summary>
        /// Negative, so it points along -Y when applied to a Y velocity.
        /// </summary>
        public static readonly float EarthGravity = -9.8f;

        /// <summary>
        /// Rescales vector to about unit length with the approximate square root, so results can be
        /// several percent off: a squared length of 2 gives a factor of 1/1.5 and a final length
        /// near 0.94. A zero vector stays zero, because the tiny SqrtApprox(0) result only
        /// multiplies zeros.
        /// </summary>
        public static void FastNormalizeVector(ref XVector4 vector)
        {
            float lenSquared = vector.X * vector.X + vector.Y * vector.Y + vector.Z * vector.Z + vector.W * vector.W;

            // check for unit length pseudovector first (a common case)
            if (lenSquared > 1.01f || lenSquared < 0.99f)
            {
                float inv_length = 1.0f / SqrtApprox(lenSquared);
                vector.X *= inv_length;
                vector.Y *= inv_length;
                vector.Z *= inv_length;
                vector.W *= inv_length;
            }
        }

        /// <summary>
        /// Same tolerance and approximation as the 4D overload; a squared length of 4 is exact, so
        /// (2, 0, 0) becomes (1, 0, 0).
        /// </summary>
        public static void FastNormalizeVector(ref XVector3 vector)
        {
            float lenSquared = vector.X * vector.X + vector.Y * vector.Y + vector.Z * vector.Z;

            // check for unit length pseudovector first (a common case)
            if (lenSquared > 1.01f || lenSquared < 0.99f)
            {
                float inv_length = 1.0f / SqrtApprox(lenSquared);
                vector.X *= inv_length;
                vector.Y *= inv_length;
                vector.Z *= inv_length;
            }
        }

        /// <summary>
        /// 2D overload of the same approximate normalization, left untouched when the squared
        /// length is within 0.99 to 1.01.
        /// </summary>
        public static void FastNormalizeVector(ref XVector2 vector)
        {
            float lenSquared = vector.X * vector.X + vector.Y * vector.Y;

            // check for unit length pseudovector first (a common case)
            if (lenSquared > 1.01f || lenSquared < 0.99f)
            {
                float inv_length = 1.0f / SqrtApprox(lenSquared);
                vector.X *= inv_length;
                vector.Y *= inv_length;
            }
        }

        /// <summary>
        /// Returns val1 as a whole-number percentage of val2, truncated toward zero: 1 of 3 gives
        /// 33. A zero val2 returns 0 instead of dividing, and val1 above val2 gives more than 100.
        /// </summary>
        public static int CalcSafePercent(float val1, float val2)
        {
            if (val2 == 0)
                return 0;

            return (int)(100 * (val1 / val2));
        }


        /// <summary>
        /// Unprojects only with a Ortho Projection
        /// 
        /// Old XNA code is a terrible mess of unnecessary allocations, numerical analysis problems and unintuitive methods that don't give
        /// the same result!!! This code has been rewritten to be more intuitive.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static Microsoft.Xna.Framework.Ray UnprojectPoint(Microsoft.Xna.Framework.Graphics.Viewport port, 
                                                                  XMatrix ProjectionMatrixInverse, XMatrix ViewMatrixInverse, float FarClippingPlane, int x, int y)
        {
            // Value passed in is in pixels, EG: 400 for x means 400 pixels in x going across our viewport
            // We need to set our Near-plane and far-plane anywhere along the z-axis to find our position in World Space
            // Our camera's z-axis is looking directly into the screen, while our y-axis (up and down) is the same as computer graphics, where positive 
            // y is up rather than down.
            Microsoft.Xna.Framework.Vector3 nearSource = new Microsoft.Xna.Framework.Vector3(x, y, 0f);
            // The two source points differ only in depth, so subtracting their unprojections gives
            // the view direction through pixel (x, y). The far depth is FarClippingPlane as given,
            // and UnprojectD rescales depth with the viewport's MinDepth and MaxDepth.
            Microsoft.Xna.Framework.Vector3 farSource = new Microsoft.Xna.Framework.Vector3(x, y, (float)FarClippingPlane * 1f);

            //Calculate Unproject
            Microsoft.Xna.Framework.Vector3 nearPoint = UnprojectD(port, ProjectionMatrixInverse, ViewMatrixInverse, nearSource);
            Microsoft.Xna.Framework.Vector3 farPoint = UnprojectD(port, ProjectionMatrixInverse, ViewMatrixInverse, farSource);

            // Form the direction vector from an unprojected point set to get the normalized direction of the two points
            Microsoft.Xna.Framework.Vector3 direction = farPoint - nearPoint;
            //XNA FORMULA FOR Normalization
            float length = 1f / direction.Length();
            // If both points unproject to the same place the length is 0, and the direction
            // becomes infinite or NaN.
            direction *= length;

            // create a ray from the near clip plane to the far clip plane
            Microsoft.Xna.Framework.Ray pickRay = new Microsoft.Xna.Framework.Ray(nearPoint, direction);

            // return the ray from near to far plane, which can now be sent to our collision methods to check against
            // our world space objects
            return pickRay;
        }

        /// <summary>
        /// New Implementation of the XNA Unproject method, which had a lot of bugs and ugly, non compliant code
        /// 
        /// Method found from:
        /// http://stackoverflow.com/questions/8553818/how-to-manually-unproject-with-xna-to-find-the-3d-coordinates-of-a-2d-point
        ///
        /// unprojects screen space point (x,y,z) where x, y and z in range [0..viewport's width/height] to 3d point
        /// 
        /// This method is always accurate. It's based on code from 2007
        /// http://forums.create.msdn.com/forums/p/30754/184886.aspx
        /// </summary>
        /// <param name="screenSpace"></param>
        /// <returns></returns>
        public static XVector3 UnprojectD(Microsoft.Xna.Framework.Graphics.Viewport port, XMatrix ProjectionMatrixInverse, XMatrix ViewMatrixInverse,            
                                          XVector3 screenSpace)
        {
            // arrange point to range [-1..1] 
            var point = new XVector4
            {
                X = (screenSpace.X - port.X) / port.Width * 2 - 1,
                Y = -((screenSpace.Y - port.Y) / port.Height * 2 - 1),
                Z = (screenSpace.Z - port.MinDepth) / (port.MaxDepth - port.MinDepth),
                W = 1.0f
            };

            // unproject to View Space
            var vs = XVector4.Transform(point, ProjectionMatrixInverse);
            // unproject to World Space
            var ws = XVector4.Transform(vs, ViewMatrixInverse);

            // The inverse projection is applied before the inverse view; dividing by W then undoes
            // the homogeneous scale, which stays 1 for an orthographic projection. Example for the
            // first step: a viewport of 800 x 600 at the origin and pixel (400, 150) give
            // normalized X 0 and Y 0.5, with Y flipped because pixel rows grow downward.
            var final = new XVector3(ws.X, ws.Y, ws.Z);
            return final / ws.W;
        }

        public static XVector2 DirectionFirstToSecond(XVector2 posFirst, XVector2 posSecond)
        {
            // Unit vector from the first position toward the second; the two positions need to
            // differ for the result to be a direction.
            return XVector2.Normalize(posSecond - posFirst);
        }

        public static XVector3 DirectionFirstToSecond(XVector3 posFirst, XVector3 posSecond)
        {
            return XVector3.Normalize(posSecond - posFirst);
        }

        public static float DistancePointToPoint(XVector3 posFirst, XVector3 posSecond)
        {
            // Plain Euclidean distance, with a square root on each call.
            return (posFirst - posSecond).Length();
        }

        public static float DistancePointToPoint (XVector2 posFirst, XVector2 posSecond)
        {
            return (posFirst - posSecond).Length();
        }

        /// <summary>
        /// Acos gives the unsigned angle in radians between FromVector and DestVector, in [0, π];
        /// it is made negative when FromVector points away from DestVectorsRight. Example: From (1,
        /// 0), Dest (0, 1), Right (1, 0) give π/2, and Right (-1, 0) gives -π/2. The Normalize
        /// calls act on by-value copies, not on the caller's vectors.
        /// </summary>
        public static double GetSignedAngleBetween2DVectors(XVector2 FromVector, XVector2 DestVector, XVector2 DestVectorsRight)
        {
            // Normalize our vectors
            FromVector.Normalize();
            DestVector.Normalize();
            DestVectorsRight.Normalize();

            // Calculate the Dot Product between our To Vector and Our Forward Vector, clamp to valid domain of Acos()
            float VectorsDot = XVector2.Dot(FromVector, DestVector);
            float RightVectorDot = XVector2.Dot(FromVector, DestVectorsRight);

            // Rounding can push the dot product of two unit vectors slightly past ±1, where Acos
            // returns NaN.
            VectorsDot = XMathHelper.Clamp(VectorsDot, -1f, 1f);

            // Calculate the angle
            double AngleBetweenVectors = Math.Acos( (float) VectorsDot);

            if (RightVectorDot < 0)
            {
                AngleBetweenVectors *= -1;
            }

            return AngleBetweenVectors;
        }

        /// <summary>
        /// Moves baseValue one step of changeValue toward targetBaseValue without overshooting and
        /// reports whether it moved on this call. Example: target 10, base 8, step 3 gives 10 and
        /// true; the next call gives 10 and false. With a positive step, repeated calls reach the
        /// target.
        /// </summary>
        public static void BlendTowards(float targetBaseValue, ref float baseValue, float changeValue, ref bool isChangedBaseValue)
        {
            if (targetBaseValue > baseValue)
            {
                baseValue += changeValue;
                if (baseValue > targetBaseValue)
                    baseValue = targetBaseValue;
                isChangedBaseValue = true;
            }
            else if (targetBaseValue < baseValue)
            {
                baseValue -= changeValue;
                if (baseValue < targetBaseValue)
                    baseValue = targetBaseValue;
                isChangedBaseValue = true;
            }
            else
                isChangedBaseValue = false;
        }

        /// <summary>
        /// Disposes o when it is not null; the caller's reference is left as it is.
        /// </summary>
        public static void SafeDispose(IDisposable o)
        {
            if (o != null)
                o.Dispose();
        }

        /// <summary>
        /// A ref parameter of type IDisposable accepts only a variable declared as IDisposable, not
        /// one of a concrete type. The variable is set to null even when it already was null.
        /// </summary>
        public static void SafeDisposeAndNull(ref IDisposable o)
        {
            if (o != null)
                o.Dispose();
            o = null;
        }

        #region DIRECTIONS
        public static Direction6 Direction6FromDirectionV2(float aimX, float aimYorZ)
        {
            float absX = Math.Abs(aimX);
            float absY = Math.Abs(aimYorZ);

            // Degrees are measured from +Y (0, 1) and grow toward -X. Example: (-1, 0) gives 90,
            // which falls in the Right band, and (1, 0) gives 269, in the Left band.
            float deg = DegreeFromDirection(new XVector2(aimX, aimYorZ));
            // Band edges: 25 and 335 count as Up, 75 and 115 as Right, 155 and 205 as Down, 255 as
            // DownLeft, 295 as Left. Every value DegreeFromDirection returns matches a branch;
            // only NaN, from a NaN aim component, falls through to the final Down. A zero vector
            // gives 0 degrees and so Up.
            if (deg > 25 && deg < 75) return Direction6.UpRight;
            else if (deg < 335 && deg > 295) return Direction6.UpLeft;
            else if (deg >= 335 || deg <= 25) return Direction6.Up;
            else if (deg >= 155 && deg <= 205) return Direction6.Down;
            else if (deg >= 75 && deg <= 115) return Direction6.Right;
            else if (deg > 205 && deg <= 255) return Direction6.DownLeft;
            else if (deg > 115 && deg < 155) return Direction6.DownRight;
            else if (deg > 255 && deg <= 295) return Direction6.Left;

            return Direction6.Down;
        }

        /// <summary>
        /// Returns a velocity on the XZ plane with Up along +Z and Left along +X. Diagonals combine
        /// two full-speed components, so their magnitude is speed times the square root of 2,
        /// unlike the ref overload, which uses halves. A value outside the eight cases returns the
        /// zero vector.
        /// </summary>
        public static XVector3 Velocity3FromDirection(Direction6 dir6, float speed)
        {
            Direction6 d = dir6;
            switch (d)
            {
                case Direction6.Up:
                    return new XVector3(0f, 0f, 1 * speed);
                case Direction6.Down:
                    return new XVector3(0f, 0f, -1 * speed);
                case Direction6.Left:
                    return new XVector3(1.0f * speed, 0.0f, 0.0f * speed);
                case Direction6.Right:
                    return new XVector3(-1.0f * speed, 0.0f, 0.0f * speed);
                case Direction6.UpLeft:
                    return new XVector3(1.0f * speed, 0.0f, 1 * speed);
                case Direction6.UpRight:
                    return new XVector3(-1.0f * speed, 0, 1 * speed);
                case Direction6.DownLeft:
                    return new XVector3(1.0f * speed, 0.0f, -1 * speed);
                case Direction6.DownRight:
                    return new XVector3(-1.0f * speed, 0, -1 * speed);
                default:
                    return default(XVector3); // same as XVector3.Zero
            }
        }

        // Used in 3D space with high performance
        public static XVector3 Velocity3FromDirectionInDegree(float dirInDegree, float speed)
        {
            // Converts degrees to radians and delegates; the radians overload sets the axis
            // convention.
            return Velocity3FromDirectionInRadians(XMathHelper.ToRadians(dirInDegree), speed);
        }

        public static XVector3 Velocity3FromDirectionInRadians(float dirInRadians, float speed)
        {
            XVector3 velocity = XVector3.Zero;

            // Angle 0 points along -Z, and 90 degrees along -X: Sin(π/2) = 1 gives X = -speed and
            // Z about 0. Y stays 0.
            velocity.X = speed * -(float)Math.Sin(dirInRadians);
            velocity.Z = speed * -(float)Math.Cos(dirInRadians);

            return velocity;
        }

        /// <summary>
        /// Writes the same directions into velocityOut, but diagonals use 0.5 * speed per axis,
        /// giving a magnitude of about 0.707 * speed. A value outside the eight cases leaves
        /// velocityOut unchanged.
        /// </summary>
        public static void Velocity3FromDirection(Direction6 dir6, float speed, ref XVector3 velocityOut)
        {
            switch (dir6)
            {
                case Direction6.Up:
                    velocityOut.X = 0f;
                    velocityOut.Y = 0f;
                    velocityOut.Z = 1 * speed;
                    break;
                case Direction6.Down:
                    velocityOut.X = 0f;
                    velocityOut.Y = 0f;
                    velocityOut.Z = -1 * speed;
                    break;
                case Direction6.Left:
                    velocityOut.X = 1.0f * speed;
                    velocityOut.Y = 0.0f;
                    velocityOut.Z = 0;
                    break;
                case Direction6.Right:
                    velocityOut.X = -1.0f * speed;
                    velocityOut.Y = 0;
                    velocityOut.Z = 0;
                    break;
                case Direction6.UpLeft:
                    velocityOut.X = 0.5f * speed;
                    velocityOut.Y = 0;
                    velocityOut.Z = 0.5f * speed;
                    break;
                case Direction6.UpRight:
                    velocityOut.X = -0.5f * speed;
                    velocityOut.Y = 0;
                    velocityOut.Z = 0.5f * speed;
                    break;
                case Direction6.DownLeft:
                    velocityOut.X = 0.5f * speed;
                    velocityOut.Y = 0;
                    velocityOut.Z = -0.5f * speed;
                    break;
                case Direction6.DownRight:
                    velocityOut.X = -0.5f * speed;
                    velocityOut.Y = 0;
                    velocityOut.Z = -0.5f * speed;
                    break;
            }
        }

        // Used in 3D space with high performance - no new allocation of vector
        public static void Velocity3FromDirectionInDegree(float dirInDegree, float speed, ref XVector3 velocityOut)
        {
            Velocity3FromDirectionInRadians(XMathHelper.ToRadians(dirInDegree), speed, ref velocityOut);
        }

        // Used in 3D space with high performance - no new allocation of vector
        public static void Velocity3FromDirectionInRadians(float dirInRadians, float speed, ref XVector3 velocityOut)
        {
            // Only X and Z are written; velocityOut.Y keeps whatever it held.
            velocityOut.X = speed * -(float)Math.Sin(dirInRadians);
            velocityOut.Z = speed * -(float)Math.Cos(dirInRadians);
        }

        /// <summary>
        /// Create 180 degree turn in a given direction
        /// </summary>
        /// <param name="dir6"></param>
        /// <returns></returns>
        public static Direction6 MirrorDirection(Direction6 dir6)
        {
            switch (dir6)
            {
                case Direction6.Up:
                    return Direction6.Down;
                case Direction6.Down:
                    return Direction6.Up;
                case Direction6.Left:
                    return Direction6.Right;
                case Direction6.Right:
                    return Direction6.Left;
                case Direction6.UpLeft:
                    return Direction6.DownRight;
                case Direction6.UpRight:
                    return Direction6.DownLeft;
                case Direction6.DownLeft:
                    return Direction6.UpRight;
                case Direction6.DownRight:
                    return Direction6.UpLeft;
            }
            // Reached only for a value outside the eight cases above.
            return Direction6.Up;
        }

        /// <summary>
        /// Angle of direction from Vector2XY0 in degrees, growing toward -X. Negative angles from
        /// SignedAngle map to 359 plus the angle, so -90 gives 269 and -180 gives 179; every result
        /// lies in [0, 359).
        /// </summary>
        public static float DegreeFromDirection(XVector2 direction)
        {
            float result = XMathHelper.ToDegrees(SignedAngle(Vector2XY0, direction));
            if (result < 0)
                return 360 + (-1 + result);

            return result;
        }

        /// <summary>
        /// Reference direction (0, 1) for DegreeFromDirection; it is a public mutable static, so
        /// any change shifts every degree and Direction6 result.
        /// </summary>
        public static XVector2 Vector2XY0 = new XVector2(0, 1);
        /// <summary>
        /// Signed angle in radians from v1 to v2, in [-π, π], from Atan2 of the 2D cross and dot
        /// products; positive means counter-clockwise in an x-right, y-up frame. Example: v1 (0, 1)
        /// and v2 (-1, 0) give π/2.
        /// </summary>
        public static float SignedAngle(XVector2 v1, XVector2 v2)
        {
            float perpDot = v1.X * v2.Y - v1.Y * v2.X;
            return (float)Math.Atan2(perpDot, XVector2.Dot(v1, v2));
        }

        public static XVector2 FromAngle(float radians)
        {
            // Sine goes to X and cosine to Y, so 0 radians gives (0, 1) and π/2 gives (1, 0):
            // angles grow toward +X, the opposite turn from DegreeFromDirection.
            return new XVector2((float)Math.Sin(radians), (float)Math.Cos(radians));
        }

        public static void Vector2FromAngle(float radians, ref XVector2 fill)
        {
            // Fills an existing vector with the same values FromAngle returns.
            fill.X = (float)Math.Sin(radians);
            fill.Y = (float)Math.Cos(radians);
        }
        #endregion

        #region 3D VECTORS
        public static XVector3 AddRandomZValue(XVector3 v3, float v)
        {
            // v3 is a copy, so only the returned vector carries the random Z offset in [-v, v).
            v3.Z += GameUtilities.RandomFloat(-v, v);
            return v3;
        }

        #endregion

        public static XVector2 HCenteredText(string mBuildPhaseText, Microsoft.Xna.Framework.Graphics.SpriteFont spriteFont, int availableWidth, int yPos)
        {
            // Centers text horizontally in a span that starts at X 0 and passes yPos through
            // unchanged.
            mTmpV2 = spriteFont.MeasureString(mBuildPhaseText);
            return new XVector2((availableWidth - mTmpV2.X) / 2, yPos);
        }

        /// <summary>
        /// Off 0,0 in a rectangle placeholder, create the position a text string so it's perfectly centered using the given spritefont arg
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="returnPos"></param>
        public static void VerticalAndHorizontalCenterTextInRect(int width, int height, string text, 
                                                                 Microsoft.Xna.Framework.Graphics.SpriteFont font, ref XVector2 returnPos)
        {
            // Origin overload: centers within a rectangle whose top-left corner is (0, 0).
            VerticalAndHorizontalCenterTextInRect(0, 0, width, height, text, font, ref returnPos);
        }

        public static void VerticalAndHorizontalCenterTextInRect(int x, int y, int width, int height, string text,
                                                                 Microsoft.Xna.Framework.Graphics.SpriteFont font, ref XVector2 returnPos)
        {
            // Text wider or taller than the area gives a position before x or y.
            mTmpV2 = font.MeasureString(text);
            returnPos.X = x + (width - mTmpV2.X) / 2;
            returnPos.Y = y + (height - mTmpV2.Y) / 2;
        }

        #region MATH / COLLISION EXTRAS
        /// <summary>
        /// Only Width and Height are scaled and truncated toward zero, so the rectangle grows or
        /// shrinks from its top-left corner: width 10 at 1.25 becomes 12.
        /// </summary>
        public static void ScaleRect(ref XRectangle rect, float scaleFactor)
        {
            // Scale..
            rect.Width = (int)(rect.Width * scaleFactor);
            rect.Height = (int)(rect.Height * scaleFactor);
        }

        /// <summary>
        /// Rectangle is a struct, so this works on a copy and returns it; the caller's rectangle is
        /// untouched.
        /// </summary>
        public static XRectangle ScaleRect(XRectangle rect, float scaleFactor)
        {
            // Scale..
            rect.Width = (int)(rect.Width * scaleFactor);
            rect.Height = (int)(rect.Height * scaleFactor);

            return rect;
        }

        /// <summary>
        /// Rectangle is a value type, so plain assignment copies it as well; this builds the same
        /// copy explicitly.
        /// </summary>
        public static XRectangle CloneRectangle(XRectangle originalRect)
        {
            return new XRectangle(originalRect.X, originalRect.Y, originalRect.Width, originalRect.Height);
        }
        
        /// <summary>
        /// Writes X then Y as two 32-bit ints; ReadPointFromBinaryStream reads them back in that
        /// order.
        /// </summary>
        public static void WritePointToBinaryStream(BinaryWriter bw, XPoint p)
        {
            bw.Write(p.X);
            bw.Write(p.Y);
        }
        /// <summary>
        /// Layout is X, Y, Width, Height as four 32-bit ints, matching
        /// ReadRectangleFromBinaryStream.
        /// </summary>
        public static void WriteRectangleToBinaryStream(BinaryWriter bw, XRectangle r)
        {
            bw.Write(r.X);
            bw.Write(r.Y);
            bw.Write(r.Width);
            bw.Write(r.Height);
        }
        /// <summary>
        /// Three 32-bit floats in X, Y, Z order.
        /// </summary>
        public static void WriteVector3ToBinaryStream(BinaryWriter bw, XVector3 v3)
        {
            bw.Write(v3.X);
            bw.Write(v3.Y);
            bw.Write(v3.Z);
        }
        public static XVector3 ReadVector3FromBinaryStream(BinaryReader br)
        {
            // C# evaluates arguments left to right, so the three reads fill X, Y and Z in the
            // order they were written.
            return new XVector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        }
        public static XPoint ReadPointFromBinaryStream(BinaryReader br)
        {
            return new XPoint(br.ReadInt32(), br.ReadInt32());
        }
        public static XRectangle ReadRectangleFromBinaryStream(BinaryReader br)
        {
            // Four Int32 reads in X, Y, Width, Height order; a stream that ends early throws
            // EndOfStreamException.
            return new XRectangle(br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32());
        }

        /// <summary>
        /// Reads every public static field of T through reflection, casts each value to T and
        /// returns its ToString text; for an enum this gives the member names. A public static
        /// field whose value is not a T makes the cast throw InvalidCastException.
        /// </summary>
        public static string[] GetEnumNames<T>()
        {
            var names = typeof(T)
                .GetFields(BindingFlags.Static | BindingFlags.Public)
                .Select(e => (T)e.GetValue(null))
                .ToList();

            List<string> outNames = new List<string>();
            foreach(T name in names)
            {
                outNames.Add(name.ToString());
            }

            return outNames.ToArray();
        }

        #endregion

        /// <summary>
        /// Sends parameters as a form-encoded POST body and returns the trimmed response text, or
        /// null when getting the response throws a WebException. A WebException while writing the
        /// body is swallowed, and a response is still requested. Other exception types propagate,
        /// such as UriFormatException from WebRequest.Create for a malformed uri.
        /// </summary>
        public static string HttpPost(string uri, string parameters)
        {
            // parameters: name1=value1&name2=value2	
            WebRequest webRequest = WebRequest.Create(uri);
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.Method = "POST";
            // ASCII encoding turns any non-ASCII character into '?', so parameters need to be
            // URL-encoded already.
            byte[] bytes = Encoding.ASCII.GetBytes(parameters);
            Stream os = null;
            try
            { // send the Post
                // ContentLength must be set before the request stream is opened.
                webRequest.ContentLength = bytes.Length;   //Count bytes to send
                os = webRequest.GetRequestStream();
                os.Write(bytes, 0, bytes.Length);         //Send it
            }
            catch (WebException)
            {
            }
            finally
            {
                // Closing the request stream ends the body; this runs even when writing failed.
                if (os != null)
                    os.Close();
            }

            try
            { // get the response
                WebResponse webResponse = webRequest.GetResponse();
                if (webResponse == null)
                { return null; }
                StreamReader sr = new StreamReader(webResponse.GetResponseStream());
                // Trim removes leading and trailing whitespace, including a final line break.
                return sr.ReadToEnd().Trim();
            }
            catch (WebException)
            {
            }
            return null;
        }
    }
    #endregion
}
