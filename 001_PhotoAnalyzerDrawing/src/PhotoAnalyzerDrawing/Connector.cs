/*
 * Records where a block's line attaches: a connector keeps a link, its numeric id, a side and a
 * point, and asks its line to refresh when the point moves. The link id is copied from the link
 * whenever a non-null link is assigned, and can also be set on its own. The first assignment of
 * Point only stores it, so the constructor places the connector without calling into the line.
 * Every later assignment, including SetPointOffset, calls Line.UpdateConnectors.
 */
using CALLEREX.Serialization;
using System.ComponentModel;

namespace PhotoAnalyzerDrawing
{
    [NodeName("Connector")]
    public class Connector
    {
        [Browsable(false)]        
        private CALLEREX.Link mLink;
        
        public CALLEREX.Link Link
        {
            get { return mLink; }
            // Assigning null leaves the previously stored link id in place.
            set 
            { 
                mLink = value;
                if(value != null)
                {
                    mLinkId = mLink.Id;
                }
            }
        }

        private int mLinkId;

        [PropertyName("LinkId")]
        public int LinkId
        { 
            get { return mLinkId; } 
            set{ mLinkId = value;}
        }
        
        [Identifier]
        [PropertyName("ConnectorId")]
        public int ConnectorId { get; set; }

        [PropertyName("SideType")]
        public ConnectorSideType SideType { get; set; } = ConnectorSideType.Right;

        public cDrawingLineForBlock Line { get; set; } = null;
        /// <summary>
        /// Adds offset component by component, e.g. (10,5) plus (2,-1) gives (12,4), and goes
        /// through the Point setter so the line is refreshed.
        /// </summary>
        public void SetPointOffset(PointD offset)
        {
            PointD p = new PointD(Point.X + offset.X,
                Point.Y + offset.Y);
            Point = p ;
        }

        private bool FirstSet = true;
        private PointD mPoint;
        [PropertyName("Point")]
        public PointD Point 
        {
            get
            {
                return mPoint;
            }
            set
            {
                mPoint = value;
                if (!FirstSet)
                {
                    Line.UpdateConnectors();
                }
                FirstSet = false;
            }
        }

        public void clearLineConnectors()
        {
            Line.From = null;
            Line.To = null;
        }

        public Connector()
        {

        }
        public Connector(int connector_id, PointD point, cDrawingLineForBlock line, ConnectorSideType sideType)
        {
            ConnectorId = connector_id;
            
            SideType = sideType;
            Line = line;
            Point = point;            
        }

    }
}
