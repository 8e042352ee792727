/*
 * Contract for entities given an id, position, size and angle, plus a factory delegate taking an
 * entity definition and an XML node.
 */
using Microsoft.Xna.Framework;

namespace prirotra
{
    public interface IOgmoEntity
    {
        int ID { get; }
        void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle);
    }
    public delegate IOgmoEntity OgmoEntityCreation(OgmoProject.EntityDefinition definition, System.Xml.XmlNode node);
}
