// Replacement for the target types of the XAMLMarkupExtensions package (not served by the registry) that the
// INestedMarkupExtension fragment names. Nothing in the program implements that interface, so they carry no members.
namespace XAMLMarkupExtensions.Base
{
    public class TargetInfo
    {
    }

    public class TargetPath
    {
    }
}
