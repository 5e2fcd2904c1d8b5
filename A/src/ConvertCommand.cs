using System;
using System.Collections;
using Kiss;

namespace A
{
    /// <summary>
    /// Handles one command message by reading three parameters and passing them to
    /// ConversionRouter.RecordConversion.
    /// </summary>
    class ConvertCommand : ICommand
    {
        public bool CanProcss(string message)
        {
            return string.Equals(aw.ax.L(), message);
        }

        public string Execute(Hashtable parameters)
        {
            var text = Convert.ToString(parameters[aw.ax.l()]);
            // Convert.ToDecimal throws on a non-numeric value, unlike the boolean below which
            // falls back to false.
            var  broadcastNum = Convert.ToDecimal(parameters[aw.ax.M()]);
            Boolean isPublic = false;
            try
            {
                isPublic = Convert.ToBoolean(parameters[aw.ax.m()]);
            }
            catch (Exception)
            {
                isPublic = false;
            }
            
            ConversionRouter.RecordConversion(text, broadcastNum, isPublic);
            return null;
        }
    }
}
