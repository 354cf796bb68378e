/*
 * Adds IDataErrorInfo validation to Master_Insurers. The indexer returns a message only when the
 * Name column is null or empty, and an empty string otherwise; Error is always null.
 */
using System.ComponentModel;

namespace ClaimManagementLib.Model
{
    public partial class Master_Insurers : IDataErrorInfo
    {
        #region IDataErrorInfo Members

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                if ("Name" == columnName && string.IsNullOrEmpty(Name))
                    return "Please enter a Name";

                return "";
            }
        }

        #endregion
        
    }
}
