/*
 * A drawing's object list. ContainsEntity scans it linearly and reports whether any cDrawingBlock
 * item refers to the given Entity, ignoring items of every other type.
 */
using CALLEREX;

namespace PhotoAnalyzerDrawing
{
    public class cDrawingObjectCollection : ItemCollection<cDrawingObject>
    {
        public cDrawingObjectCollection( cDrawing owner ) : base( owner )
        {            
        }
        public bool ContainsEntity( Entity entity )
        {
            foreach ( var item in this )
            {
                if ( item is cDrawingBlock && ( item as cDrawingBlock ).Entity == entity )
                {
                    return true ;
                }
            }
            return false ;
        }
    }
}
