/*
 * Declares an empty class whose only constructor takes no arguments and does nothing.
 */
namespace ZalroZa.Building.Architecture
{
    class RoomBordersGetter
    {
        public RoomBordersGetter()
        {
        }
    }
}
