using System.Collections.Generic;
using System.Linq;

namespace XAMLMarkupExtensions.Base
{
    /// <summary>
    /// Nested markup extension interface. Every nested markup extension has to be derived from <see cref="MarkupExtensionBase"/> class as well.
    /// Use this as a base if you need a nested markup extension.
    /// </summary>
    public interface INestedMarkupExtension
    {
        /// <summary>
        /// Get Target path from nested markup extension used to return value to other specific target path.
        /// If this method is overridden, return updated value in <see cref="UpdateNewValue(TargetPath)"/>.
        /// </summary>
        /// <returns></returns>
        List<TargetPath> GetTargetPropertyPaths();

        /// <summary>
        /// Conditional updating to new value for specific target path, usualy received from <see cref="GetTargetPropertyPaths"/>.
        /// If this was overridden, <see cref="GetTargetPropertyPaths"/> must be overriden as well.
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        object UpdateNewValue(TargetPath targetPath);

        /// <summary>
        /// Format output value to appropriate one for binding to source.
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        object FormatOutput(TargetInfo endpoint, TargetInfo info);

        /// <summary>
        /// Is connected flag used to determine connection of nested extension with binding in target.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool IsConnected(TargetInfo info);
    }
}
