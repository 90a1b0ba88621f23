using System;
using Bismuth.Framework.Mathematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework
{
    /// <summary>
    /// PrimitiveBatch는 코딩 중에 원이나 상자와 같은 기본 도형을 그리기 위한 클래스입니다. 
    /// 코딩 전에 반드시 GraphicsDevice 개체를 정의해야 합니다. 
    /// PrimitiveBatch는 기본 도형을 그릴 때 DrawUserPrimitives()를 사용하고 BasicEffect를 사용하여 모양을 그립니다. 
    /// </summary>
    public class PrimitiveBatch
    {
        /// <summary>
        /// Shapes are queued into two vertex arrays and reach the device only in Apply.
        /// </summary>
        private GraphicsDevice _graphicsDevice;
        private BasicEffect _basicEffect;

        private VertexPositionColor[] _lineVertices;
        private VertexPositionColor[] _fillVertices;

        /// <summary>
        /// These counts are in triangles. Fill triangles index their vertices as count * 3.
        /// </summary>
        int _lineCount;
        int _fillCount; 
        
        
        /// <summary>
        /// World is applied to every queued vertex at Apply time, after any per-call transformation
        /// already baked into the vertices.
        /// </summary>
        public Matrix WorldTransform
        {
            get
            {
                return _basicEffect.World;
            }
            set
            {
                _basicEffect.World = value;
            }
        }


        /// <summary>
        /// The default buffer is 100000 vertices per array.
        /// </summary>
        public PrimitiveBatch(GraphicsDevice graphicsDevice) :
            this(graphicsDevice, graphicsDevice.Viewport, 100000)
        { }

        public PrimitiveBatch(GraphicsDevice graphicsDevice, int bufferSize) :
            this(graphicsDevice, graphicsDevice.Viewport, bufferSize)
        { }

        /// <summary>
        /// PrimitiveBatch 클래스의 새 인스턴스를 초기화 합니다.
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="viewport"></param>
        /// <param name="bufferSize"></param>
        public PrimitiveBatch(GraphicsDevice graphicsDevice, Viewport viewport, int bufferSize)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }

            _graphicsDevice = graphicsDevice;

            // bufferSize counts vertices. Each fill triangle takes 3, so the default holds 33333
            // fill triangles between Apply calls, and one more throws IndexOutOfRangeException.
            _lineVertices = new VertexPositionColor[bufferSize];
            _fillVertices = new VertexPositionColor[bufferSize];

            _basicEffect = new BasicEffect(_graphicsDevice);

            _basicEffect.VertexColorEnabled = true;
            // The projection maps pixels with the origin at the top left and y pointing down. It
            // uses the viewport given at construction and is not updated afterwards.
            _basicEffect.Projection = Matrix.CreateOrthographicOffCenter
                (0, viewport.Width, viewport.Height, 0, 0, 1);
            WorldTransform = Matrix.Identity;
        }

        /// <summary>
        /// 축에 정렬된 BoundingBox2D 개체를 기본 카메라 방향을 기반으로 그립니다. 
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="borderColor"></param>
        /// <param name="fillColor"></param>
        public void DrawRectangle(BoundingBox2D boundingBox, Color borderColor, Color fillColor)
        {
            // The corners go into a shared field to avoid allocating on every call. The triangles
            // 0-3-1 and 3-1-2 depend on the corner order GetCorners produces.
            boundingBox.GetCorners(_corners);

            // A fully transparent fill is skipped and takes no buffer space.
            if (fillColor.A > 0)
            {
                DrawTriangleFill(_corners[0], _corners[3], _corners[1], fillColor);
                DrawTriangleFill(_corners[3], _corners[1], _corners[2], fillColor);
            }

            // The border is skipped when it is transparent or the same color as the fill.
            if (borderColor.A > 0 && borderColor != fillColor)
            {
                DrawLine(_corners[0], _corners[3], borderColor);
                DrawLine(_corners[0], _corners[1], borderColor);
                DrawLine(_corners[3], _corners[2], borderColor);
                DrawLine(_corners[1], _corners[2], borderColor);
            }
        }

        /// <summary>
        /// 축에 정렬된 직사각형을 기본 카메라 방향을 기반으로 그립니다. 
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="borderColor"></param>
        /// <param name="fillColor"></param>
        public void DrawRectangle(Rectangle rectangle, Color borderColor, Color fillColor)
        {
            var position = new Vector2(rectangle.X, rectangle.Y);
            // Rectangle (10,20,30,40) gives the corners (10,20) and (40,60).
            var bottomRight = new Vector2() { X = rectangle.X + rectangle.Width, Y = rectangle.Y + rectangle.Height };
            DrawRectangle(new BoundingBox2D(position, bottomRight), borderColor, fillColor);
        }

        /// <summary>
        /// 축에 정렬된 BoundingBox2D 개체를 Matrix.Identity를 기본 카메라 방향에 곱하여 그립니다.
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="borderColor"></param>
        /// <param name="fillColor"></param>
        /// <param name="transformation"></param>
        public void DrawRectangle(BoundingBox2D boundingBox, Color borderColor, Color fillColor, Matrix transformation)
        {
            // The transformation is applied to each vertex on the CPU before queuing, on top of
            // WorldTransform.
            boundingBox.GetCorners(_corners);

            if (fillColor.A > 0)
            {
                DrawTriangleFill(_corners[0], _corners[3], _corners[1], fillColor, transformation);
                DrawTriangleFill(_corners[3], _corners[1], _corners[2], fillColor, transformation);
            }

            if (borderColor.A > 0 && borderColor != fillColor)
            {
                DrawLine(_corners[0], _corners[3], borderColor, transformation);
                DrawLine(_corners[0], _corners[1], borderColor, transformation);
                DrawLine(_corners[3], _corners[2], borderColor, transformation);
                DrawLine(_corners[1], _corners[2], borderColor, transformation);
            }
        }

        /// <summary>
        /// 축에 정렬된 직사각형을 Matrix.Identity를 기본 카메라 방향에 곱하여 그립니다.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="borderColor"></param>
        /// <param name="fillColor"></param>
        /// <param name="transformation"></param>
        public void DrawRectangle(Rectangle rectangle, Color borderColor, Color fillColor, Matrix transformation)
        {
            var position = new Vector2(rectangle.X, rectangle.Y);
            var bottomRight = new Vector2() { X = rectangle.X + rectangle.Width, Y = rectangle.Y + rectangle.Height };
            DrawRectangle(new BoundingBox2D(position, bottomRight), borderColor, fillColor, transformation);
        }

        Vector2[] _corners = new Vector2[4];

        /// <summary>
        /// 지정된 범위 내에서 지정된 반경으로 클리핑 세그먼트를 사용하여 원을 생성합니다.
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <param name="segments"></param>
        /// <returns></returns>
        Vector2[] CreateCircle(Vector2 center, float radius, float startAngle, float endAngle, int segments)
        {
            // There are segments + 1 points so both ends of the arc are included. For a full
            // circle the last point repeats the first.
            Vector2[] result = new Vector2[segments + 1];
            
            startAngle = MathHelper.WrapAngle(startAngle);
            endAngle = MathHelper.WrapAngle(endAngle);
            
            // Equal angles after wrapping become a full turn, and an end angle before the start
            // wraps forward, so the arc always runs toward increasing angle. Start 0 and end 0
            // give 0 to 2π.
            if (endAngle <= startAngle)
            {
                endAngle += MathHelper.TwoPi;
            }
            
            // A full circle with 32 segments steps by π/16.
            float delta = (endAngle - startAngle) / segments;
            float angle = startAngle;

            for (int i = 0; i <= segments; i++)
            {
                result[i] = center + radius * new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                angle += delta;
            }
            
            return result;
        }

        /// <summary>
        /// 기본  카메라 방향에 따라 원을 그립니다. 
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="borderColor"></param>
        /// <param name="fillColor"></param>
        public void DrawCircle(Vector2 center, float radius, Color borderColor, Color fillColor)
        {
            // Angles of 0 and 0 produce a full circle.
            DrawCircle(center, radius, 0, 0, borderColor, fillColor);
        }

        /// <summary>
        /// 지정된 범위 내에서 지정된 반경으로 원 또는 부채꼴을 기본 카메라 방향에 따라 그립니다. 
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <param name="borderColor"></param>
        /// <param name="fillColor"></param>
        public void DrawCircle(Vector2 center, float radius, float startAngle, float endAngle, Color borderColor, Color fillColor)
        {
            // The segment count is fixed at 32 whatever the radius.
            var points = CreateCircle(center, radius, startAngle, endAngle, 32);

            for (int i = 0; i < points.Length - 1; i++)
            {
                // The fill is a fan of triangles from the center. No alpha check is made here, so
                // a transparent fill still uses buffer space.
                DrawTriangleFill(center, points[i], points[i + 1], fillColor);
            }

            for (int i = 0; i < points.Length - 1; i++)
            {
                DrawLine(points[i], points[i + 1], borderColor);
            }

            // The radius edges are drawn only when the angles passed in differ. The comparison
            // uses the unwrapped arguments.
            if (startAngle != endAngle)
            {
                DrawLine(center, points[0], borderColor);
                DrawLine(center, points[points.Length - 1], borderColor);
            }
        }
        

        /// <summary>
        /// 지정된 범위 내에서 지정된 반경으로 원 또는 부채꼴을 Matrix.Identity 에 기본 카메라 방향을 곱하여 그립니다.
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <param name="borderColor"></param>
        /// <param name="fillColor"></param>
        /// <param name="transform"></param>
        public void DrawCircle(Vector2 center, float radius, float startAngle, float endAngle, Color borderColor, Color fillColor, Matrix transform)
        {
            var points = CreateCircle(center, radius, startAngle, endAngle, 32);

            for (int i = 0; i < points.Length - 1; i++)
            {
                DrawTriangleFill(center, points[i], points[i + 1], fillColor, transform);
            }

            for (int i = 0; i < points.Length - 1; i++)
            {
                DrawLine(points[i], points[i + 1], borderColor, transform);
            }

            if (startAngle != endAngle)
            {
                DrawLine(center, points[0], borderColor, transform);
                DrawLine(center, points[points.Length - 1], borderColor, transform);
            }
        }
        

        /// <summary>
        /// Matrix.Identity 에 기본 카메라 방향을 곱하여 정점 배열을 기반으로 다각형을 그립니다. 
        /// </summary>
        /// <param name="points"></param>
        /// <param name="color"></param>
        /// <param name="transform"></param>
        public void DrawPolygon(Vector2[] points, Color color, Matrix transform)
        {
            // The last point joins back to the first to close the outline. At least one point is
            // required, since points[points.Length - 1] is read below.
            for (int i = 1; i < points.Length; i++)
            {
                DrawLine(points[i - 1], points[i], color, transform);
            }

            DrawLine(points[points.Length - 1], points[0], color, transform);
        }


        /// <summary>
        /// Matrix.Identity 에 기본 카메라 방향을 곱하여 선을 그립니다.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="color"></param>
        /// <param name="transform"></param>
        public void DrawLine(Vector2 start, Vector2 end, Color color, Matrix transform)
        {
            // The end points are transformed before thickening, so the line width stays 10 in
            // transformed units and is not scaled.
            DrawLine(Vector2.Transform(start, transform), Vector2.Transform(end, transform), color);
        }

        /// <summary>
        /// 점 A, B, C로 삼각형을 그린다 Matrix.Identity 에 기본 카메라 방향을 곱하여.
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="color"></param>
        /// <param name="transform"></param>
        public void DrawTriangleFill(Vector2 v1, Vector2 v2, Vector2 v3, Color color, Matrix transform)
        {
            DrawTriangleFill(Vector2.Transform(v1, transform), 
                Vector2.Transform(v2, transform), 
                Vector2.Transform(v3, transform), color);
        }

        /// <summary>
        /// 기본 카메라 방향에 따라 선을 그립니다.  
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="color"></param>
        public void DrawLine2(Vector2 start, Vector2 end, Color color)
        {
            // The line buffer holds triangles, so the thin line is a quad one unit wide, widened
            // across its major axis.
            Vector2 n = Math.Abs(end.X - start.X) > Math.Abs(end.Y - start.Y) ? new Vector2(0, 0.5f) : new Vector2(0.5f, 0);
            DrawTriangleLine(start + n, start - n, end + n, color);
            DrawTriangleLine(start - n, end + n, end - n, color);
        }

        /// <summary>
        /// 기본 카메라 방향에 따라 두껍게 선을 그립니다. 
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="color"></param>
        public void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            // The width is fixed at 10 units, split evenly on both sides of the segment.
            float thickness = 10;

            Vector2 d = end - start;
            // A line of no length has no direction to widen it along, and covers nothing.
            if (d == Vector2.Zero)
                return;
            // n is perpendicular to the segment. For start (0,0) and end (10,0), n is (0,5) and
            // the quad spans y -5 to 5.
            var n = Vector2.Normalize(new Vector2(-d.Y, d.X)) * thickness * 0.5f;

            Vector2 A = start + n;
            Vector2 B = end + n;
            Vector2 C = end - n;
            Vector2 D = start - n;

            // The quad A-B-C-D is drawn as two triangles that share the D-B edge.
            DrawTriangleLine(A, D, B, color);
            DrawTriangleLine(D, B, C, color);
        }

        /// <summary>
        /// 점 A, B, C로 삼각형을 그린다.
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="color"></param>
        public void DrawTriangleLine(Vector2 v1, Vector2 v2, Vector2 v3, Color color)
        {
            // Each triangle takes three consecutive vertices in the line buffer.
            _lineVertices[_lineCount * 3].Position = new Vector3(v1, 0);
            _lineVertices[_lineCount * 3 + 1].Position = new Vector3(v2, 0);
            _lineVertices[_lineCount * 3 + 2].Position = new Vector3(v3, 0);
            _lineVertices[_lineCount * 3].Color = color;
            _lineVertices[_lineCount * 3 + 1].Color = color;
            _lineVertices[_lineCount * 3 + 2].Color = color;
            _lineCount++;
        }

        /// <summary>
        /// v1, v2, v3로 삼각형을 그린다.
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="color"></param>
        public void DrawTriangleFill(Vector2 v1, Vector2 v2, Vector2 v3, Color color)
        {
            _fillVertices[_fillCount * 3].Position = new Vector3(v1, 0);
            _fillVertices[_fillCount * 3 + 1].Position = new Vector3(v2, 0);
            _fillVertices[_fillCount * 3 + 2].Position = new Vector3(v3, 0);

            _fillVertices[_fillCount * 3].Color = color;
            _fillVertices[_fillCount * 3 + 1].Color = color;
            _fillVertices[_fillCount * 3 + 2].Color = color;
            _fillCount++;
        }

        /// <summary>
        /// 대기 중인 요청을 그립니다.
        /// </summary>
        public void Apply()
        {
            RasterizerState rState = new RasterizerState();
            // Callers' triangles come with mixed winding, so culling is turned off. The device
            // keeps this state after Apply returns.
            rState.CullMode = CullMode.None; // CullTest Disable
            _graphicsDevice.RasterizerState = rState;

            // One pass is applied for both draws, and World and Projection are read at this point.
            _basicEffect.CurrentTechnique.Passes[0].Apply();

            if (_fillCount > 0)
            {
                // Fills are drawn before lines, so outlines land over fills whatever order the
                // calls were made in.
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _fillVertices, 0, _fillCount);
            }

            if (_lineCount > 0)
            {
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _lineVertices, 0, _lineCount);
            }


            // The counts are reset for the next batch. The arrays are reused without being
            // cleared.
            _lineCount = _fillCount = 0;
        }
    }
}
