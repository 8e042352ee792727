/*
 * One station conversion: the station type in By turns an item of type From into type To.
 */
using System.Linq;

namespace Shenzhen
{
    class Transformation
    {
        public IType From { get; private set; }
        public IType To { get; private set; }
        public StationType By { get; private set; }

        public Transformation(StationType by, IType from, IType to)
        {
            By = by;
            From = from;
            To = to;
        }
    }
}
