using System.Collections.Generic;
using System.Drawing;
using BraviRix.Revit.Extentions.Common;

namespace BraviRix.Revit.Extentions.Energy.PsiValues
{
    /// <summary>
    /// The table of linear thermal transmittances (Psi) of thermal bridges, by group and subgroup.
    /// </summary>
    public class PsiValues
    {
        public Dictionary<string, PsiValueGroup> Groups = new Dictionary<string, PsiValueGroup>();
    }

    /// <summary>
    /// A kind of thermal bridge, with the parameter its value is written to.
    /// </summary>
    public class PsiValueGroup
    {
        public string Nr;
        public string Title;
        public string Parameter;
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
        public Dictionary<string, PsiValueSubGroup> SubGroups = new Dictionary<string, PsiValueSubGroup>();
    }

    /// <summary>
    /// One construction of a thermal bridge kind: its wall type, the energy categories it applies
    /// to, and its picture in a list.
    /// </summary>
    public abstract class PsiValueSubGroup
    {
        public string Nr;
        public int WallTypeId;
        public string EnergyGroups;
        public List<TextWithFilter> EnergyCats = new List<TextWithFilter>();
        public List<TextWithFilter> FilteredByEnergyCats = new List<TextWithFilter>();
        public string ListItemKey;
        public string ListItemText;
        public Bitmap ListItemLargeImage;
    }

    /// <summary>
    /// Psi by the first construction's U and thickness.
    /// </summary>
    public class PsiValueSubGroupU1 : PsiValueSubGroup
    {
        public Dictionary<PsiValueRow, decimal> Values = new Dictionary<PsiValueRow, decimal>();
    }

    /// <summary>
    /// Psi by the first construction's U and thickness and the second construction's U.
    /// </summary>
    public class PsiValueSubGroupU1U2 : PsiValueSubGroup
    {
        public Dictionary<PsiValueRow, Dictionary<PsiValueColumn, decimal>> Values = new Dictionary<PsiValueRow, Dictionary<PsiValueColumn, decimal>>();
    }

    /// <summary>
    /// A row of a Psi table: U and thickness d of the first construction. Equal by value.
    /// </summary>
    public class PsiValueRow
    {
        public PsiValueRow(string u1, decimal d1)
        {
            U1 = u1;
            D1 = d1;
        }

        public string U1 { get; }
        public decimal D1 { get; }

        public override bool Equals(object obj)
        {
            return obj is PsiValueRow other && other.U1 == U1 && other.D1 == D1;
        }

        public override int GetHashCode()
        {
            return (U1 ?? "").GetHashCode() ^ D1.GetHashCode();
        }
    }

    /// <summary>
    /// A column of a Psi table: U of the second construction; no title for one-column tables.
    /// Equal by value.
    /// </summary>
    public class PsiValueColumn
    {
        public PsiValueColumn(string u2)
        {
            Title = string.IsNullOrEmpty(u2) ? null : u2;
        }

        public string Title { get; }

        public override bool Equals(object obj)
        {
            return obj is PsiValueColumn other && other.Title == Title;
        }

        public override int GetHashCode()
        {
            return (Title ?? "").GetHashCode();
        }
    }
}
