/*
 * Exposes a sequence of StringObject items to a popup of text boxes.
 */
using System.Collections.Generic;
using pelsaZo.Wrappers;

namespace pelsaZo.UserControlModel
{
    public class MulitpleTextBoxPopupDataContext : UserControlModelBase
    {
        public IEnumerable<StringObject> List { get; set; }
    }
}
