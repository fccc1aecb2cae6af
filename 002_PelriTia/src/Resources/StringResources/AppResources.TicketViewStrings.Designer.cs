namespace PelriTia.Resources.StringResources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для потока поиска строк, локализованных и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelriTia.Resources.StringResources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Пробуем найти локализованную строку, похожую на Не удалось сериализовать данные формы: нет значения `frmBlock`.
        /// </summary>
        public static string CannotSerializeFrmBlock {
            get {
                return ResourceManager.GetString("CannotSerializeFrmBlock", resourceCulture);
            }
        }

        /// <summary>
        ///   Пробуем найти локализованную строку, похожую на Не указан телефонный номер.
        /// </summary>
        public static string NoCustomerPhone {
            get {
                return ResourceManager.GetString("NoCustomerPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не в том составе:.
        /// </summary>
        public static string OneComposeDifferentFmt {
            get {
                return ResourceManager.GetString("OneComposeDifferentFmt", resourceCulture);
            }
        }

        /// <summary>
        ///   Пробуем найти локализованную строку, похожую на Пришло {0:dd.MM.yyyy HH:mm}.
        /// </summary>
        public static string StatusTimeTitle_Arrival {
            get {
                return ResourceManager.GetString("StatusTimeTitle_Arrival", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Пробуем найти локализованную строку, похожую на Выезд {0:dd.MM.yyyy HH:mm}.
        /// </summary>
        public static string StatusTimeTitle_Departure {
            get {
                return ResourceManager.GetString("StatusTimeTitle_Departure", resourceCulture);
            }
        }

        /// <summary>
        ///   Пробуем найти локализованную строку, похожую на Буклет.
        /// </summary>
        public static string TicketTypeTitle_Booklet {
            get {
                return ResourceManager.GetString("TicketTypeTitle_Booklet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Пробуем найти локализованную строку, похожую на Электронный посадочный.
        /// </summary>
        public static string TicketTypeTitle_Electronic {
            get {
                return ResourceManager.GetString("TicketTypeTitle_Electronic", resourceCulture);
            }
        }

        /// <summary>
        ///   Пробуем найти локализованную строку, похожую на Неизвестно.
        /// </summary>
        public static string UnknownTicketType {
            get {
                return ResourceManager.GetString("UnknownTicketType", resourceCulture);
            }
        }
    }
}
