using Microsoft.Deployment.WindowsInstaller;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Welletec.AU.ProductManager
{
    /// <summary>
    /// Установленные продукты семейства и их модули (по данным Windows Installer)
    /// </summary>
    public static class CollectionInstalledProducts
    {
        /// <summary>
        /// Upgrade codes of the main products of the family, 64- and 32-bit, as in the install-log
        /// plug-in's product table.
        /// </summary>
        private static readonly string[] MainUpgradeCodes =
        {
            "{0146A633-6714-43C0-9C89-71BFFB619700}",
            "{644D58C8-D317-4E4C-8C36-810665E803E8}",
            "{AA8ACACA-ABBE-4CA7-BE5A-BB9C50624912}",
            "{F344813A-7FCF-4E35-8DE2-7019F5010D42}",
            "{B04189D2-AEC9-4FEF-9FCD-4E4D67B6AD80}",
            "{C62E411C-7A5F-4027-81A1-FBEF306C14B2}",
            "{78F6B5DB-0841-4E8D-AA3D-2A9EB26B4D66}",
            "{FF559816-3E72-47CC-BA3F-369ADB2FFCD3}",
        };

        /// <summary>
        /// Fills the given collection anew with the installed main products.
        /// </summary>
        public static void GetMainProducts(ObservableCollection<MasterProductInstallation> products)
        {
            products.Clear();
            foreach (string upgradeCode in MainUpgradeCodes)
            {
                foreach (ProductInstallation installation in ProductInstallation.GetRelatedProducts(upgradeCode))
                {
                    if (installation.IsInstalled && !products.Any(p => p.ProductCode == installation.ProductCode))
                    {
                        MasterProductInstallation product = Create(installation);
                        product.IsMainProduct = true;
                        products.Add(product);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the product's modules: installed products named "&lt;family&gt;: &lt;module&gt;", where the
        /// family is the first word of the product's name (its editions add a word, its modules a
        /// colon). ShortName is the part after the colon.
        /// </summary>
        public static void BuildFeatureTree(MasterProductInstallation product)
        {
            product.Modules.Clear();
            string prefix = product.ProductName.Split(' ')[0] + ":";
            foreach (ProductInstallation installation in ProductInstallation.AllProducts)
            {
                string name = installation.ProductName;
                if (installation.IsInstalled && name != null && name.StartsWith(prefix) && installation.ProductCode != product.ProductCode)
                {
                    MasterProductInstallation module = Create(installation);
                    module.IsModule = true;
                    module.ShortName = name.Substring(prefix.Length).Trim();
                    product.Modules.Add(module);
                }
            }
            product.IsModulesAvailable = product.Modules.Count != 0;
        }

        private static MasterProductInstallation Create(ProductInstallation installation)
        {
            string location = installation.InstallLocation ?? "";
            if (location != "" && !location.EndsWith(Path.DirectorySeparatorChar.ToString()))
                location += Path.DirectorySeparatorChar;
            return new MasterProductInstallation
            {
                ProductCode = installation.ProductCode,
                ProductName = installation.ProductName,
                ShortName = installation.ProductName,
                InstallLocation = location,
                IsInstalled = true
            };
        }
    }
}
