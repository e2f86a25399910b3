/*
 * Holds the data for one CNC command: the command, its code, a dimension from the start or end, a
 * length and a tolerance. Values come either all at once from the five-argument constructor or one
 * by one through the properties, each of which reads or writes its field directly.
 */
using System.ComponentModel;

namespace BraviRix.ElementExtentions.StorageClasses.CNC.DataClasses
{
    public class CncCommandInfo : INotifyPropertyChanged
    {
        private CncCommand command;
        /// <summary>
        /// Starts as an empty string, so an instance made with the parameterless constructor has a
        /// non-null code.
        /// </summary>
        private string commandCode = "";
        private double commandLength;
        private double dimensionFromStartEnd;
        private double commandTolerance;

        /// <summary>
        /// Leaves the numeric fields at zero and the command at its type's default.
        /// </summary>
        public CncCommandInfo()
        {

        }

        /// <summary>
        /// Takes dimensionFromStartEnd before commandLength, unlike the field order; both are
        /// double, so swapping them at a call site still compiles.
        /// </summary>
        public CncCommandInfo(CncCommand command, string commandCode, double dimensionFromStartEnd, double commandLength, double commandTolerance)
        {
            this.command = command;
            this.commandCode = commandCode;
            this.dimensionFromStartEnd = dimensionFromStartEnd;
            this.commandLength = commandLength;
            this.commandTolerance = commandTolerance;
        }

        public CncCommand Command
        {
            get
            {
                return command;
            }
            set
            {
                command = value;
            }
        }

        public string CommandCode
        {
            get
            {
                return commandCode;
            }
            set
            {
                commandCode = value;
            }
        }

        public double DimensionFromStartEnd
        {
            get
            {
                return dimensionFromStartEnd;
            }
            set
            {
                dimensionFromStartEnd = value;
            }
        }

        public double CommandTolerance
        {
            get
            {
                return commandTolerance;
            }
            set
            {
                commandTolerance = value;
            }
        }

        public double CommandLength
        {
            get
            {
                return commandLength;
            }
            set
            {
                commandLength = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
