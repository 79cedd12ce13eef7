namespace Welletec.AU.PersonalNews.Properties {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welletec.AU.PersonalNews.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "Обновить".
        /// </summary>
        internal static string PersonalNews_UpdateCommandDescription {
            get {
                return ResourceManager.GetString("PersonalNews_UpdateCommandDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "".
        /// </summary>
        internal static string PersonalNews_ExpressPanelCommandDescription {
            get {
                return ResourceManager.GetString("PersonalNews_ExpressPanelCommandDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "".
        /// </summary>
        internal static string PersonalNews_Command1Description {
            get {
                return ResourceManager.GetString("PersonalNews_Command1Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "".
        /// </summary>
        internal static string PersonalNews_Command2Description {
            get {
                return ResourceManager.GetString("PersonalNews_Command2Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "".
        /// </summary>
        internal static string PersonalNews_Command3Description {
            get {
                return ResourceManager.GetString("PersonalNews_Command3Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "".
        /// </summary>
        internal static string PersonalNews_Command4Description {
            get {
                return ResourceManager.GetString("PersonalNews_Command4Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "".
        /// </summary>
        internal static string PersonalNews_Command5Description {
            get {
                return ResourceManager.GetString("PersonalNews_Command5Description", resourceCulture);
            }
        }
    }
}
