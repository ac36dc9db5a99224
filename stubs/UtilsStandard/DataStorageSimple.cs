// Stand-in for the maker's UtilsStandard library (not available): objects stored as XML.
using System.IO;
using System.Xml.Serialization;

namespace UtilsStandard
{
    public static class DataStorageSimple
    {
        public static T ReadObjFromXML<T>(Stream stream) => (T)new XmlSerializer(typeof(T)).Deserialize(stream);

        public static void StoreObjToXML<T>(string file, T obj)
        {
            using (FileStream fs = File.Create(file))
                new XmlSerializer(typeof(T)).Serialize(fs, obj);
        }
    }
}
