/*
 * Keeps the designer's verbs and menu commands in two in-memory lists and finds or runs one by its
 * CommandID. FindCommand searches the commands first and the verbs second, so a command hides a
 * verb that has the same ID. GlobalInvoke builds on FindCommand and reports whether anything ran.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace DataReports.Design.UserDesigner
{
    /// <summary>Keeps the designer's commands and verbs.</summary>
    internal class MenuCommandService : IMenuCommandService
    {
        private DesignerVerbCollection _Verbs_pm = new DesignerVerbCollection();
        private List<MenuCommand> _Commands_pm = new List<MenuCommand>();

        public DesignerVerbCollection Verbs
        {
            get { return _Verbs_pm; }
        }

        public void AddVerb(DesignerVerb verb)
        {
            _Verbs_pm.Add(verb);
        }

        public void RemoveVerb(DesignerVerb verb)
        {
            _Verbs_pm.Remove(verb);
        }

        public void AddCommand(MenuCommand command)
        {
            _Commands_pm.Add(command);
        }

        public void RemoveCommand(MenuCommand command)
        {
            // List.Remove drops only the first equal entry, and a command that is not in the list
            // leaves the list unchanged.
            _Commands_pm.Remove(command);
        }

        /// <summary>
        /// Returns the first match in insertion order, so with duplicate IDs the earlier-added
        /// entry wins; null means neither list holds the ID.
        /// </summary>
        public MenuCommand FindCommand(CommandID commandID)
        {
            foreach (MenuCommand c in _Commands_pm)
            {
                if (c.CommandID.Equals(commandID))
                {
                    return c;
                }
            }
            foreach (DesignerVerb v in _Verbs_pm)
            {
                if (v.CommandID.Equals(commandID))
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false only when FindCommand yields null; otherwise it invokes the match and
        /// returns true.
        /// </summary>
        public bool GlobalInvoke(CommandID commandID)
        {
            MenuCommand c = FindCommand(commandID);
            if (c == null)
            {
                return false;
            }
            c.Invoke();
            return true;
        }

        public void ShowContextMenu(CommandID menuID, int x, int y)
        {
        }
    }
}
