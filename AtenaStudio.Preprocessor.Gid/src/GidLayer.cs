/*
 * Reads layer records from a binary or ASCII geometry file into GidLayer objects, or skips them in
 * binary form, and turns a list of them into application layers. LayerSort builds the hierarchy
 * from '//'-separated names. It creates all top-level layers first and then each deeper level in
 * turn, so a parent is always created before its children look it up by path. Every created layer
 * is added to DataCenter.Instance.Layers and returned in a map keyed by its imported id.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;


namespace AtenaStudio.Preprocessor.Gid
{
    internal class GidLayer
    {
        internal int ImportedId;
        internal string Name;
        internal bool IsFrozen;
        internal bool IsVisible;
        internal bool IsTransparent;
        internal byte Red;
        internal byte Green;
        internal byte Blue;

        internal static Dictionary<int, Layer> LayerSort(List<GidLayer> list)
        {
            Dictionary<int, Layer> result = new Dictionary<int, Layer>();
            List<GidLayer> subList = new List<GidLayer>();
            // Maps each full '//' path to its created layer so that children at the next depth can
            // find their parent; a repeated name keeps the layer created last.
            Dictionary<string, Layer> byPath = new Dictionary<string, Layer>();
            int maxSplit = 1;
            // 親がない(Gidの1階層のみの名前)を先に追加
            foreach (GidLayer layer in list)
            {
                string[] tmp = layer.Name.Split(new string[] { "//" }, StringSplitOptions.None);
                if (tmp.Length == 1)
                {
                    Layer newLayer = AddNewLayer(layer);
                    // Dictionary.Add throws if two records share an ImportedId.
                    result.Add(layer.ImportedId, newLayer);
                    byPath[layer.Name] = newLayer;
                }
                else
                {
                    subList.Add(layer);
                    if (maxSplit < tmp.Length)
                    {
                        maxSplit = tmp.Length;
                    }
                }
            }
            // Dictionaryを存在する親の名前で検索する
            for (int i = 2; i <= maxSplit; i++)
            {
                // Each pass handles names with exactly i segments. For example, 'A//B//C' is
                // handled at i = 3 and looks up the parent 'A//B', which the pass for i = 2
                // created if it was in the list.
                foreach (GidLayer layer in subList)
                {
                    string[] names = layer.Name.Split(new string[] { "//" }, StringSplitOptions.None);
                    if (i == names.Length)
                    {
                        // The parent is matched by its full "//" path; null when no parent was
                        // created.
                        byPath.TryGetValue(string.Join("//", names, 0, i - 1), out Layer parent);
                        Layer newLayer = AddNewLayer(layer, parent);
                        result.Add(layer.ImportedId, newLayer);
                        byPath[layer.Name] = newLayer;
                    }
                }
            }
            return result;
        }
        private static Layer AddNewLayer(GidLayer gidLayer, Layer parentLayer=null)
        {
            var newLayer = new Layer(parentLayer, true, null);
            newLayer.ImportedId = gidLayer.ImportedId;
            string[] xx = gidLayer.Name.Split(new string[] { "//" }, StringSplitOptions.None);
            // Only the last path segment becomes the layer's name, so 'A//B//C' is named 'C' and
            // placed under its parent.
            newLayer.Name = xx[xx.Length - 1];
            newLayer.IsFrozen = gidLayer.IsFrozen;
            newLayer.IsVisible = gidLayer.IsVisible;
            newLayer.IsTransparent = gidLayer.IsTransparent;
            newLayer.Color = System.Windows.Media.Color.FromRgb(gidLayer.Red, gidLayer.Green, gidLayer.Blue);
            DataCenter.Instance.Layers.Add(newLayer, true, null);
            parentLayer?.UpdateLinkIds();
            return newLayer;
        }
        public bool ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            ImportedId = importer.binary.ReadInt32();
            byteNumber += 4;
            // An id of 0 ends the layer list; only its four bytes are consumed and no other field
            // changes.
            if (ImportedId == 0)
            {
                return false;
            }
            Name = importer.ReadString(importer.binary);
            IsFrozen = importer.binary.ReadInt32() == 1;
            IsVisible = importer.binary.ReadInt32() == 1;
            // 範囲外のint値をbyteに格納した時の値はintにキャストした時に入っているのはその数を256(byte.MaxValue+1)で割った余り。
            int col = importer.binary.ReadInt32();
            IsTransparent = col > byte.MaxValue ? IsTransparent = true : IsTransparent = false;
            // For col = 300 the layer is transparent and Red becomes 44; for col = 200 it is
            // opaque and Red is 200.
            Red = (byte)(col);
            Green = (byte)(importer.binary.ReadInt32());
            Blue = (byte)(importer.binary.ReadInt32());
            // Counts the five Int32 fields read after the name.
            byteNumber += 20;
            return true;
        }

        public bool ReadASCII(StreamReader stream, ref int lineNumber)
        {
            string[] layerLines = stream.ReadLine().Trim().Split(' ');
            lineNumber++;
            // Needs at least seven tokens: the id, one or more name tokens, and then five values
            // read from the end of the line.
            if (layerLines.Length > 6)
            {
                ImportedId = int.Parse(layerLines[0]);
                int posNum = layerLines.Length;
                // レイヤー名にスペースが含まれているのを想定して最後から順に解析する
                Name = string.Join(" ", layerLines.Skip(1).Take(posNum - 6).ToArray());
                IsFrozen = layerLines[posNum - 5].Equals("1");
                IsVisible = layerLines[posNum - 4].Equals("1");
                if (ParserHelper.TryParse(layerLines[posNum - 3], out uint color, MessageDisplayType.MLCenter, true))
                {
                    // uintからtrue/falseを判定するため
                    IsTransparent = color > byte.MaxValue ? IsTransparent = true : IsTransparent = false;
                }
                // Red keeps only the low byte of color, in the same way as the binary reader.
                Red = (byte)color;
                Green = byte.Parse(layerLines[posNum - 2]);
                Blue = byte.Parse(layerLines[posNum - 1]);
                return true;
            }

            // A line with six or fewer tokens returns false without changing any field; lineNumber
            // has already been advanced.
            return false;
        }
        internal void SkipLayers(BinaryReader binary)
        {
            // Walks the records without creating layers. Each record is a nonzero id, a name
            // length, the name bytes and then 20 bytes for five Int32 fields; a zero id ends the
            // walk.
            while (binary.ReadInt32() != 0)
            {
                int nameLength = binary.ReadInt32();
                // The length is checked against the bytes left in the stream, so a negative or
                // oversized value throws InvalidDataException.
                if (nameLength < 0 || nameLength > binary.BaseStream.Length - binary.BaseStream.Position)
                {
                    throw new InvalidDataException("Invalid layer name length.");
                }
                binary.ReadBytes(nameLength);
                binary.ReadBytes(20);
            }
        }
    }
}
