/*
 * Builds a connection line between two blocks and registers it as a link in Drawing.Logic. A click
 * on a block's snap point starts the path, adds a Connector to that block and marks it as the
 * active connection. Clicks away from snap points add bend points. A click or button release on
 * another block's snap point adds the end connector and commits the path through Flush. mStage
 * holds the orthogonal direction and con_type the connection side; both are passed to ApplyPoint
 * when the cursor point is computed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using Point = System.Drawing.Point;

    public class cDrawingToolLineForBlocks : cDrawingToolBase
    {
        public override Cursor Cursor
        {
            get
            {
                return Cursors.Cross;
            }
        }
        public override void Draw(cDrawingPaintArgs args)
        {
            // The preview draws the placed segments in the line color and a control point at each
            // vertex. It then draws an arrow-pen segment from the last vertex to the cursor point
            // mNewPoint.
            if (mLinePath.Points.Count > 0)
            {
                Pen pen = args.GetSolidPen(mLinePath.Color);

                for (int i = 1; i < mLinePath.Points.Count; i++)
                {
                    args.Graphics.DrawLine(pen,
                        args.DrawingToScreen(mLinePath.Points[i - 1]).ToPointF(),
                        args.DrawingToScreen(mLinePath.Points[i]).ToPointF());
                }
                for (int i = 0; i < mLinePath.Points.Count; i++)
                {
                    args.DrawControlPoint(mLinePath.Points[i]);
                }

                Pen pen2 = mLinePath.CreatePenArrow(args);

                args.Graphics.DrawLine(pen2,
                    args.DrawingToScreen(
                        mLinePath.Points[mLinePath.Points.Count - 1]).ToPointF(),
                    args.DrawingToScreen(mNewPoint).ToPointF());
            }
        }

        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {
            // Releasing the button over a snap point of a block other than the start block
            // finishes the path. This means dragging from one block to another completes a link
            // just as two clicks do.
            if (!(Drawing.ActiveSnapPoint.Normal.IsEmpty) && mLinePath.Points.Count != 0)
            {
                cDrawingBlock cdb = Drawing.ActiveSnapPoint.SnapObject as cDrawingBlock;
                if (cdb != null) {
                    // Ending on the block where the path began abandons the whole path.
                    if (cdb == mStartedDrawingBlock)
                    {
                        this.Cancel();
                        return;
                    }
                    __ApplyPoint(drawingLocation);
                    // If only the start point exists, two elbow points at the middle X are
                    // inserted, so the link runs horizontal, vertical, horizontal. Start (0, 0)
                    // and end (10, 6) give (5, 0) and (5, 6) before (10, 6).
                    if (mLinePath.Points.Count == 1)
                    {
                        PointD pt1 = new PointD((mLinePath.Points[0].X + mNewPoint.X) / 2, mLinePath.Points[0].Y);
                        PointD pt2 = new PointD((mLinePath.Points[0].X + mNewPoint.X) / 2, mNewPoint.Y);
                        mLinePath.Points.Add(pt1);
                        mLinePath.Points.Add(pt2);
                    }
                    mLinePath.Points.Add(mNewPoint);
                    // The connector id is the entity Id times 10000 plus the link Id. For example,
                    // entity 3 and link 12 give 30012.
                    Connector conn = new Connector(cdb.Entity.Id*10000 + mLinePath.Link.Id, mNewPoint, mLinePath, (ConnectorSideType)Drawing.ActiveSnapPoint.SnapSideType);
                    mLinePath.To = conn;
                    mLinePath.Link.ToEntity = cdb.Entity;
                    mLinePath.Link.ToEntityIdInput = Drawing.ActiveSnapPoint.ID;
                    conn.Link = mLinePath.Link;
                    cdb.AddConnector(conn);
                    // Flush commits the path, which now has at least two points, and starts a new
                    // one. The snap point and active connection are cleared afterwards.
                    Flush();
                    Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
                    Drawing.ResetActiveConnection();
                    Drawing.EmitAfterDataChangedEvent();
                }
            }
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            // First case: the path is empty and the cursor is on a snap point, so the path starts
            // at that block.
            if (!(Drawing.ActiveSnapPoint.Normal.IsEmpty) && mLinePath.Points.Count == 0)
            {
                cDrawingBlock cdb = Drawing.ActiveSnapPoint.SnapObject as cDrawingBlock;
                if (cdb != null)
                { 
                    // Remembered so the path cannot end on the block it started from.
                    mStartedDrawingBlock = cdb;
                    __ApplyPoint(drawingLocation);
                    mLinePath.Points.Add(mNewPoint);
                    Connector conn = new Connector(cdb.Entity.Id * 10000 + mLinePath.Link.Id, mNewPoint, mLinePath, (ConnectorSideType)Drawing.ActiveSnapPoint.SnapSideType);
                    mLinePath.From = conn;
                    mLinePath.Link.FromEntity = cdb.Entity;
                    mLinePath.Link.FromEntityIdOutput = Drawing.ActiveSnapPoint.ID;
                    conn.Link = mLinePath.Link;
                    // Only the connector's addition to the start block is bracketed by the
                    // data-changed events. The path itself joins the drawing at Flush.
                    Drawing.EmitBeforeDataChangedEvent();
                    cdb.AddConnector(conn);
                    Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
                    Drawing.SetActiveConnection(cdb, conn);
                    Drawing.EmitAfterDataChangedEvent();
                }
                // Set even when the snapped object is not a block. From here on ApplyPoint
                // receives Input instead of the Output set by __StartNewPath.
                con_type = ConnectionType.Input;
            }
            else if(!(Drawing.ActiveSnapPoint.Normal.IsEmpty))
            {
                // Second case: the path already has points and the cursor is on a snap point, so
                // the path ends there, the same way as in OnMouseUp.
                cDrawingBlock cdb = Drawing.ActiveSnapPoint.SnapObject as cDrawingBlock;
                if (cdb != null)
                {
                    if (cdb == mStartedDrawingBlock)
                    {
                        this.Cancel();
                        return;
                    }
                    __ApplyPoint(drawingLocation);
                    if (mLinePath.Points.Count == 1)
                    {
                        PointD pt1 = new PointD((mLinePath.Points[0].X + mNewPoint.X) / 2, mLinePath.Points[0].Y);
                        PointD pt2 = new PointD((mLinePath.Points[0].X + mNewPoint.X) / 2, mNewPoint.Y);
                        mLinePath.Points.Add(pt1);
                        mLinePath.Points.Add(pt2);
                    }
                    mLinePath.Points.Add(mNewPoint);
                    Connector conn = new Connector(cdb.Entity.Id * 10000 + mLinePath.Link.Id, mNewPoint, mLinePath, (ConnectorSideType)Drawing.ActiveSnapPoint.SnapSideType);
                    mLinePath.To = conn;
                    mLinePath.Link.ToEntity = cdb.Entity;
                    mLinePath.Link.ToEntityIdInput = Drawing.ActiveSnapPoint.ID;
                    conn.Link = mLinePath.Link;
                    cdb.AddConnector(conn);
                    Flush();
                    Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
                }
                // The active connection is reset whether or not the snapped object was a block.
                Drawing.ResetActiveConnection();
            }
            else if (mLinePath.Points.Count != 0)
            {
                // Third case: there is no snap point and a path is in progress, so the cursor
                // point becomes a bend. A click with no snap point and no path does nothing.
                __ApplyPoint(drawingLocation);
                mLinePath.Points.Add(mNewPoint);
                // The second point decides the next direction. Same X as the start sets
                // Horizontal, same Y sets Vertical, and a diagonal leaves mStage unchanged. Each
                // later point flips the direction through __ChangeOrth.
                if(mLinePath.Points.Count == 2)
                {
                    if(mNewPoint.X == mLinePath.Points[0].X)
                    {
                        mStage = OrthogonalType.Horizontal;
                    }
                    else if(mNewPoint.Y == mLinePath.Points[0].Y)
                    {
                        mStage = OrthogonalType.Vertical;
                    }
                }
                else if (mLinePath.Points.Count > 2)
                {
                    __ChangeOrth();
                }
                Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
            }
        }

        private void __ChangeOrth()
        {
            if (mStage == OrthogonalType.Horizontal)
            {
                mStage = OrthogonalType.Vertical;
            }
            else if (mStage == OrthogonalType.Vertical)
            {
                mStage = OrthogonalType.Horizontal;
            }
        }

        private void __ApplyPoint(PointD drawingLocation)
        {
            // The last vertex is passed as snapTo with hasSnapTo set to false, together with
            // mStage and con_type. The path itself is passed in the object array.
            bool hasSnapTo = (mLinePath.Points.Count > 0);
            PointD snapTo = hasSnapTo ? mLinePath.Points[mLinePath.Points.Count - 1] : PointD.Empty;
            ApplyPoint(drawingLocation, snapTo, false, new cDrawingObject[] { mLinePath }, delegate (PointD pt)
            {
                mNewPoint = pt;
            }, mStage, this.con_type);
        }

        protected override void OnMouseMove(Point screenLocation, PointD drawingLocation)
        {
            __ApplyPoint(drawingLocation);
        }
        public override bool Undo()
        {
            return true;
        }
        /// <summary>
        /// Adds the path and its link only when the path has at least two points, and starts a new
        /// path and link either way. This runs inside a BeginUpdate/EndUpdate pair that the finally
        /// block keeps balanced.
        /// </summary>
        public override void Flush()
        {
            Drawing.BeginUpdate();
            try
            {
                if (mLinePath.Points.Count >= 2)
                {
                    Drawing.DrawingObjects.Add(mLinePath);
                    Drawing.Logic.AddLink(mLinePath.Link);
                    OnDone();
                }
                __StartNewPath();
            }
            finally
            {
                Drawing.EndUpdate();
            }
            Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
        }
        public override void Cancel()
        {
            Drawing.ClearActiveConnection();
            __CancelCurrentPath();
            __StartNewPath();


        }
        public override void Terminate()
        {
            Cancel();
        }

        private void __CancelCurrentPath()
        {
            Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
        }
        
        /// <summary>
        /// Each new path gets its own link from Drawing.Logic and starts with the Horizontal
        /// direction and the Output connection type.
        /// </summary>
        private void __StartNewPath()
        {
            mLinePath = new cDrawingLineForBlock();
            mLinePath.Link = Drawing.Logic.TryCreateEmptyLink();
            mStage = OrthogonalType.Horizontal;
            con_type = ConnectionType.Output;
        }

        public cDrawingToolLineForBlocks(cDrawing drawing) : base(drawing)
        {
            if (drawing == null)
                throw new ArgumentNullException("drawing");

            __StartNewPath();
        }

        /// <summary>
        /// The cursor point from the last ApplyPoint. It is used for the preview and for each
        /// vertex that gets added.
        /// </summary>
        private PointD mNewPoint = PointD.Empty;
        private cDrawingLineForBlock mLinePath = new cDrawingLineForBlock();
        private OrthogonalType mStage = OrthogonalType.Horizontal;
        private cDrawingBlock mStartedDrawingBlock = null;
        private ConnectionType con_type;
    }
}
