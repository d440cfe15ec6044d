/*
 * Holds a WinGIS map as an ordered list of layers plus the visible extent, saved to and loaded
 * from XML with XmlSerializer. Layers is the serialized list, and MapLayers is an unserialized
 * name index that AddLayer, RemoveLayer and Deserialize keep in step with it. Loading replaces
 * both collections and rebuilds the index, turning relative layer paths into paths beside the map
 * file. Saving prepares each layer's parameters before writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ZenlaTor
{
    /// <summary>
    /// Слой карты WinGIS: имя, файл shape и параметры отображения.
    /// </summary>
    [Serializable]
    public class WinGisLayerClass
    {
        public string LayerName = "";
        public string LayerPath = "";
        public LayerParameters LayerParams = new LayerParameters();
    }

    /// <summary>
    /// Карта WinGIS (файл .fm2, XML): слои снизу вверх и видимая область. MapLayers находит слой
    /// по имени.
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class WinGisMapClass
    {
        public List<WinGisLayerClass> Layers = new List<WinGisLayerClass>();
        public double xMin = 0;
        public double yMin = 0;
        public double xMax = 0;
        public double yMax = 0;

        /// <summary>
        /// Name-to-layer index that is not written to XML; when two layers share a name it points
        /// to the one added last.
        /// </summary>
        [XmlIgnore]
        public Hashtable MapLayers = new Hashtable();
        [XmlIgnore]
        public string MapPath = "";

        public void AddLayer(WinGisLayerClass layer)
        {
            Layers.Add(layer);
            MapLayers[layer.LayerName] = layer;
        }

        public void RemoveLayer(string name)
        {
            // Removes every layer with this name from the list, not just the first.
            Layers.RemoveAll(l => l.LayerName == name);
            MapLayers.Remove(name);
        }

        /// <summary>
        /// Reads the map file; layer files given without a folder are looked up beside it.
        /// </summary>
        public void Deserialize(string path)
        {
            XmlSerializer xs = new XmlSerializer(typeof(WinGisMapClass));
            WinGisMapClass m;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                m = (WinGisMapClass)xs.Deserialize(fs);
            }
            // Fresh collections replace the old ones, so layers from a previously loaded map do
            // not survive the load.
            Layers = new List<WinGisLayerClass>();
            MapLayers = new Hashtable();
            foreach (WinGisLayerClass l in m.Layers)
            {
                l.LayerParams.prepareAfterSerialize();
                if (!Path.IsPathRooted(l.LayerPath))
                    l.LayerPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), l.LayerPath);
                AddLayer(l);
            }
            xMin = m.xMin; yMin = m.yMin; xMax = m.xMax; yMax = m.yMax;
            MapPath = path;
        }

        public void Serialize(string path)
        {
            foreach (WinGisLayerClass l in Layers) l.LayerParams.prepareToSerialize();
            XmlSerializer xs = new XmlSerializer(typeof(WinGisMapClass));
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                xs.Serialize(fs, this);
            }
            MapPath = path;
        }
    }
}
