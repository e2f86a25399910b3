/*
 * Describes one energy parameter: its name, the kind of value it takes, a code string, and flags
 * for choosing the value from a list or picking it. The pick details live in a nested object.
 * Identity rests on Name alone, so Equals and GetHashCode agree, and hash-based collections treat
 * two instances with the same name as one entry.
 */
using System;

namespace BraviRix.Revit.BuildingEnergy.Normatives
{
    public class EnergyParameter
    {
        private string _name;

        private ValueType _type;

        private bool _selectFromList;

        private string _mlCode;

        private bool _allowPick;

        private PickableParameterInfo _pickInfo;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool SelectFromList
        {
            get { return _selectFromList; }
            set { _selectFromList = value; }
        }

        public ValueType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string MlCode
        {
            get { return _mlCode; }
            set { _mlCode = value; }
        }

        public bool AllowPick
        {
            get { return _allowPick; }
            set { _allowPick = value; }
        }

        public PickableParameterInfo PickInfo
        {
            get { return _pickInfo; }
            set { _pickInfo = value; }
        }

        /// <summary>
        /// Groups the element filter, the chosen element id and the value expression. It is reached
        /// by reference through PickInfo, which stays null until assigned.
        /// </summary>
        public class PickableParameterInfo
        {
            private ElementFilterInfo _elementFilter;

            private int _selectedElementId;

            private string _valueExpression;

            public ElementFilterInfo ElementFilter
            {
                get { return _elementFilter; }
                set { _elementFilter = value; }
            }

            public int SelectedElementId
            {
                get { return _selectedElementId; }
                set { _selectedElementId = value; }
            }

            public string ValueExpression
            {
                get { return _valueExpression; }
                set { _valueExpression = value; }
            }
        }

        /// <summary>
        /// Each member has an explicit integer, so casting to int gives 0 for Text through 3 for
        /// Bool.
        /// </summary>
        public enum ValueType
        {
            Text = 0,

            Int = 1,

            Number = 2,

            Bool = 3
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Two parameters are equal when their names are.
            return obj is EnergyParameter other && other.Name == Name;
        }

        /// <summary>
        /// Hashing the same Name that Equals compares keeps equal parameters on equal hashes. Name
        /// must be non-null here, or the call throws NullReferenceException.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
