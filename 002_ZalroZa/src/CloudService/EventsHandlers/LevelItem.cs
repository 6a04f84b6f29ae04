/*
 * Wraps a Revit Level with a settable checked flag and reads its name straight from the wrapped
 * level.
 */
using Autodesk.Revit.DB;

namespace ZalroZa.CloudService.EventsHandlers
{
    public class LevelItem
    {
        public Level Level { get; }
        public string Name => Level.Name;

        public bool IsChecked { get; set; }

        public LevelItem(Level level)
        {
            Level = level;
        }
    }
}
