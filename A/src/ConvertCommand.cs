/*
 * Command handler that reads a path, a numeric id and a public flag from the parameter table and
 * runs the conversion synchronously through ConversionRouter.RecordConversion, always returning
 * null.
 */
using System;
using System.Collections;
using Kiss;

namespace A
{
    class ConvertCommand : ICommand
    {
        public bool CanProcss(string message)
        {
            return string.Equals(Resources.Texts.ConvertCommandName(), message);
        }

        public string Execute(Hashtable parameters)
        {
            var path = Convert.ToString(parameters[Resources.Texts.PathKey()]);
            var id = Convert.ToDecimal(parameters[Resources.Texts.IdKey()]);
            Boolean isPublic = false;
            // A flag that Convert.ToBoolean cannot parse counts as non-public instead of failing
            // the command.
            try
            {
                isPublic = Convert.ToBoolean(parameters[Resources.Texts.PublicKey()]);
            }
            catch (Exception)
            {
                isPublic = false;
            }
            
            ConversionRouter.RecordConversion(path, id, isPublic);
            return null;
        }
    }
}
