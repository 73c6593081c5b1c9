/*
 * Picks a data template for an item by matching its exact runtime type against the DataType of the
 * templates listed in Templates, which are usually filled in XAML. When nothing matches, or the
 * item is null, the base selector's result is used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace paravili.Ui
{
    public class GeneralTemplateSelector : DataTemplateSelector
    {
        #region Fields

        ObservableCollection<TemplateEntry> m_templates;

        #endregion Fields

        #region Properties

        public ObservableCollection<TemplateEntry> Templates
        {
            get { return m_templates; }
            set { m_templates = value; }
        }

        #endregion Properties

        #region Constructor

        public GeneralTemplateSelector()
        {
            Templates = new ObservableCollection<TemplateEntry>();
        }

        #endregion Constructor

        #region Public methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return base.SelectTemplate(item, container);
            }

            System.Type itemsType = item.GetType();

            // Entries are checked in list order and the first match wins; base types and
            // interfaces of the item are not matched.
            foreach (TemplateEntry entry in Templates)
            {
                if (entry.DataTemplate.DataType == itemsType)
                {
                    return entry.DataTemplate;
                }
            }
            return base.SelectTemplate(item, container);
        }

        #endregion Public methods
    }
}
