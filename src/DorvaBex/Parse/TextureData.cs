/*
 * Plain value record of a texture's name, description, stacking, strength, weight and frequency.
 */
using System.Xml.Serialization;
namespace DorvaBex.Parse
{    
    public struct TextureData
    {
        public string Name;
        public string Desc;
        public int Stackable;
        public float Strength;
        public float Weight;
        public float Freq;        
    }
}
