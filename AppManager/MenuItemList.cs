using System.Collections.Generic;

namespace AppManager
{
    /// <summary>
    /// Shows "label: option", or the option alone without a label; a click steps to the next option
    /// before OnClick is raised.
    /// </summary>
    public class MenuItemList : MenuItem
    {
        private List<string> options;
        public int SelectedIndex;

        protected override string DisplayText
        {
            get { return text == "" ? options[SelectedIndex] : text + ": " + options[SelectedIndex]; }
        }

        public MenuItemList(string label, List<string> options)
            : base(label)
        {
            this.options = options;
        }

        internal override void Click()
        {
            SelectedIndex = (SelectedIndex + 1) % options.Count;
            base.Click();
        }
    }

    /// <summary>
    /// Index 0 is Yes, 1 is No.
    /// </summary>
    public class MenuItemYesNo : MenuItemList
    {
        public MenuItemYesNo(string label)
            : base(label, new List<string> { "Yes", "No" })
        {
        }
    }
}
