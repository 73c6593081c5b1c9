/*
 * Holds one DataTemplate so that a list of them can be given to GeneralTemplateSelector, which
 * matches by DataType.
 */
using System.Windows;

namespace paravili.Ui
{
    public class TemplateEntry
    {
        #region Fields

        DataTemplate m_dataTemplate;

        #endregion Fields

        #region Properties

        public DataTemplate DataTemplate
        {
            get { return m_dataTemplate; }
            set { m_dataTemplate = value; }
        }

        #endregion Properties
    }
}
