/*
 * Wraps named tolerance entries as search tokens and keeps them in a list that the search engine
 * reads through Items. Each token carries its display text, an attached model object, and a
 * command built from the tolerance class and name. Items and SearchTokens return the same live
 * list, so Add and Clear change what earlier callers already hold.
 */
using System.Collections.Generic;
using GuiElements.Common;
using GuiElements.Commands;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ToleranceSearchToken : SearchToken
    {
        public ToleranceSearchToken(ToleranceClassEnum tolerType, string tolerName, object intrinsicModel)
        {
            Text = tolerName;
            IconSymbol = null;
            IntrinsicModel = intrinsicModel;
            // The tolerance class enum is passed as its integer value, with the name repeated as a
            // command argument.
            Command = new WpfCommandParams(1u, (int)tolerType, tolerName);
        }
    }
    public class SearchToleranceSource : ISearchEngine
    {
        private List<ToleranceSearchToken> _searchTokens;
        public SearchToleranceSource()
        {
            _searchTokens = new List<ToleranceSearchToken>();
        }
        public IEnumerable<SearchToken> Items
        {
            get
            {
                return _searchTokens;
            }
        }
        /// <summary>
        /// Duplicates are not checked, so adding the same token twice lists it twice.
        /// </summary>
        public void Add(ToleranceSearchToken locatableNode)
        {
            _searchTokens.Add(locatableNode);
        }
        public void Clear()
        {
            _searchTokens.Clear();
        }
        public List<ToleranceSearchToken> SearchTokens
        {
            get { return _searchTokens; }
        }
    }
}
