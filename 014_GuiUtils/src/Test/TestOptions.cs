/*
 * Holds the settings for a test run: allowed UI part names, testable features, scale, option
 * strings, a rules file and a hashtag set. Static helpers build name lists from the child nodes of
 * an XML element or from a semicolon-separated string, and SetHashTags parses a string that
 * GetHashTags later returns.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace GuiUtils.Test {
    public class TestOptions {
        private List<string> _allowedNames;
        private IEnumerable<string> _hashTags;
        public string WorkAreaOptions { get; set; }

        /// <summary>
        /// Разрешённые нейминги 
        /// </summary>
        public List<string> AllowedNames {
            get => _allowedNames;
            set {
                if (_allowedNames != value) {
                    _allowedNames = value;
                }
            }
        }

        public string BraverioOptions { get; set; }
        public List<string> TestableFeatures { get; set; }
        public string Scale { get; set; }

        /// <summary>
        /// Rules file the log is checked against at the end of the run; set by RunWithRulesAction.
        /// </summary>
        public string RulesFile { get; set; }

        /// <summary>
        /// Both constructors start Scale as an empty string; this one stores the given list object
        /// itself as AllowedNames.
        /// </summary>
        public TestOptions(List<string> uiPartNames, List<string> testableFeatures = null) {
            _allowedNames = uiPartNames;
            TestableFeatures = testableFeatures;
            Scale = string.Empty;
        }

        public TestOptions() {
            Scale = string.Empty;
        }

        /// <summary>
        /// Adds one UID per child node and skips children whose UID comes back empty.
        /// </summary>
        public static List<string> GetSnapshotsOptionsFromNode(XmlNode snapshotOptionsNode) {
            List<string> optionsList = new List<string>();
            foreach (XmlNode snapshot in snapshotOptionsNode.ChildNodes) {
                string uid = SnapshotComparator.ManifestUtils.GetSnapshotUid(snapshot);
                if (uid != string.Empty) {
                    optionsList.Add(uid);
                }
            }

            return optionsList;
        }

        /// <summary>
        /// Unlike snapshot parsing, every child node yields an entry, with no filtering.
        /// </summary>
        public static List<string> GetTestableFeaturesFromNode(XmlNode testableFeaturesNode) {
            List<string> features = new List<string>();

            foreach (XmlNode featureNode in testableFeaturesNode.ChildNodes) {
                features.Add(TestUtil.GetTestableFeatureName(featureNode));
            }

            return features;
        }

        /// <summary>
        /// Empty pieces are dropped, so "a;;b" gives allowed names a and b and leaves the testable
        /// features null.
        /// </summary>
        public static TestOptions GetOptionsFromString(string options) {
            return new TestOptions(options
                .Split(new []{';'}, System.StringSplitOptions.RemoveEmptyEntries)
                .ToList());
        }

        public bool IsNameAllow(string name) {
            return AllowedNames.Contains(name);
        }

        public void SetHashTags(string hashTags) {
            // Spaces go first, so " #ui # smoke#ui" becomes "#ui#smoke#ui", splits into "", ui,
            // smoke, ui, and ends as ui, smoke; the query is deferred and re-runs on each
            // enumeration.
            _hashTags = hashTags.Replace(" ", string.Empty).Split('#').Where(r => !string.IsNullOrWhiteSpace(r)).Distinct();
        }

        /// <summary>
        /// Returns null until SetHashTags has been called.
        /// </summary>
        public IEnumerable<string> GetHashTags() {
            return _hashTags;
        }
    }
}
