/*
 * Walks a chain from its root along GetNextStep and records each step in order, once, at
 * construction. A null root gives an empty list, and later changes to the chain are not reflected.
 */
using System.Collections.Generic;
using Sebarf.ProcessChains;

namespace paravili.Utils
{
    /// <summary>
    /// Lists the steps of a chain in order, from its root.
    /// </summary>
    public class ProcessStepFlattener
    {
        #region Fields

        readonly List<IProcessStep> m_steps = new List<IProcessStep>();

        #endregion Fields

        #region Properties

        public List<IProcessStep> Steps
        {
            get { return m_steps; }
        }

        #endregion Properties

        #region Constructor

        public ProcessStepFlattener(IProcessStep root)
        {
            for (var step = root; step != null; step = step.GetNextStep())
            {
                m_steps.Add(step);
            }
        }

        #endregion Constructor
    }
}
