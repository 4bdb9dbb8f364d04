/*
 * Holds a named, coloured set of integer indices and stores it in a binary stream. Indices can be
 * built up in the _Indices list and then copied into the Indices array with ConvToIndices.
 * ContainsIndex and ExcludeIndex read and edit that array.
 */
using System.Collections;
using System.Drawing;
using System.IO;

namespace DataViewer
{
    public class StatisticsGroup 
    {
		public int[]      Indices;
		public ArrayList  _Indices = new ArrayList();
		public string     Name = "";
		public Color      ViewColor = Color.Azure;
	
		public  StatisticsGroup(int[] Indices, string Name, Color color) {this.Indices = Indices; this.Name = Name; ViewColor = color;}
	
		public void ConvToIndices() {Indices = (int[])_Indices.ToArray(typeof(int));}
		public void Clear_Indices() {_Indices.Clear();}
	
		public StatisticsGroup() {}
		public StatisticsGroup(BinaryReader reader) {LoadFromStream(reader);}

		/// <summary>
		/// The layout is the index count, each index, Name, then the colour as A, R, G and B bytes;
		/// LoadFromStream reads the same order.
		/// </summary>
		public void SaveToStream(BinaryWriter writer)
		{
			writer.Write(Indices.Length);
			for(var i = 0; i < Indices.Length; i++)
			{
				writer.Write(Indices[i]);
			}
			writer.Write(Name);
			writer.Write(ViewColor.A); writer.Write(ViewColor.R); writer.Write(ViewColor.G); writer.Write(ViewColor.B);
		}

		public bool ContainsIndex(int index)
		{
			foreach (int t in Indices)
			{
				if(t == index)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Drops the index and lowers every larger one by one, to follow the removal of that
		/// element. Example: {1, 3, 5} excluding 3 gives {1, 4}.
		/// </summary>
		public void ExcludeIndex(int index)
		{
			var tempArr = new ArrayList();
			var origLength = Indices.Length;
			for(var i = 0; i < origLength; i++)
			{
				if(Indices[i] != index) {tempArr.Add(Indices[i] > index ? Indices[i] - 1 : Indices[i]);}
			}
			Indices = (int[])tempArr.ToArray(typeof(int));
		}
		public void LoadFromStream(BinaryReader reader)
		{
			var length = reader.ReadInt32();
			Indices = new int[length];
			for (var i = 0; i < length; i++)
			{
				Indices[i] = reader.ReadInt32();
			}
			Name = reader.ReadString();
			var A = reader.ReadByte();
			var R = reader.ReadByte();
			var G = reader.ReadByte();
			var B = reader.ReadByte();
			ViewColor = Color.FromArgb(A, R, G, B);
		}
		
		public StatisticsGroup Clone()
		{
			var group = new StatisticsGroup((int[])Indices.Clone(), Name, ViewColor);
			return group;
		}

    }
}
