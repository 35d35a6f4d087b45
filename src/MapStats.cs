/*
 * Defines the XML shape of a map list and loads it: Load reads a TextAsset from Resources and
 * deserializes it, each Map element carrying a MapIndex attribute plus ItemIndex and Price
 * elements.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

public class MapStats
{
    [XmlAttribute("MapIndex")]
    public string CSIndex;

    [XmlElement("ItemIndex")]
    public int ItemIndex;

    [XmlElement("Price")]
    public int Price;
}

[XmlRoot("MapsCollection")]
public class MapStatsContainer
{
    /// <summary>
    /// Expects Map elements nested inside a Maps element.
    /// </summary>
    [XmlArray("Maps"),XmlArrayItem("Map")]
    public List<MapStats> MapStatsList = new List<MapStats>();

    public static MapStatsContainer Load(string path)
    {
        TextAsset _xml = Resources.Load<TextAsset>(path);

        XmlSerializer serializer = new XmlSerializer(typeof(MapStatsContainer));
        StringReader reader = new StringReader(_xml.text);
        MapStatsContainer items = serializer.Deserialize(reader) as MapStatsContainer;
        reader.Close();

        return items;
    }
}
