namespace Telerik.BlackDragon.Common.VersionControl.Properties {
    /// <summary>
    ///   Сильно типизированный класс ресурсов для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        /// <summary>
        /// Created on first read of ResourceManager and then reused by every string property below,
        /// so the resource lookup is set up at most once per process in the normal case.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null until Culture is assigned; a null culture makes each lookup use the current
        /// thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            // The null check and assignment are not locked, so two threads reading at once may
            // each build a ResourceManager; the later assignment wins, and both instances read the
            // same resources.
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's full name in this assembly,
                    // or every GetString call finds nothing and throws.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telerik.BlackDragon.Common.VersionControl.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                // Returns the cached instance on every call after the first.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            // Returns null unless a culture was assigned, meaning lookups follow the calling
            // thread's UI culture.
            get {
                return resourceCulture;
            }
            // Setting this affects every property of this class from then on, on all threads,
            // since the field is static.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot delete {0}. 
        /// </summary>
        public static string CannotDelete {
            get {
                // The text contains a {0} placeholder, so callers pass it through string.Format
                // with one argument.
                return ResourceManager.GetString("CannotDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Clone canceled. 
        /// </summary>
        public static string CloneCanceled {
            get {
                return ResourceManager.GetString("CloneCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Change Set Comment:.
        /// </summary>
        public static string CommentText {
            get {
                return ResourceManager.GetString("CommentText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error connecting to the server.
        /// 
        ///Please, ensure that you have configured the network connection and that the source control url address is corect..
        /// </summary>
        public static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You have attempted to delete one or more references that did not point at the expected objects. 
        ///This generally indicates the branch has been updated or deleted by another user, and this client has an out-of-date reference. See {0}.
        /// </summary>
        public static string DeleteRejected {
            // Contains a {0} placeholder; format it with exactly one argument or string.Format
            // throws.
            get {
                return ResourceManager.GetString("DeleteRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Initial comment.
        /// </summary>
        public static string InitComment {
            get {
                return ResourceManager.GetString("InitComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remote is not a url..
        /// </summary>
        public static string InvalidRemote {
            get {
                return ResourceManager.GetString("InvalidRemote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Repository path is not a valid source control root..
        /// </summary>
        public static string InvalidRepository {
            get {
                return ResourceManager.GetString("InvalidRepository", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Merge conflicts exist. Cannot merge.
        /// </summary>
        public static string MergeConflicts {
            get {
                return ResourceManager.GetString("MergeConflicts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Not authorized for {0}.
        /// </summary>
        public static string NotAuthorized {
            get {
                // Contains a {0} placeholder for a single formatting argument.
                return ResourceManager.GetString("NotAuthorized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Did not finish merge..
        /// </summary>
        public static string NotMerged {
            get {
                return ResourceManager.GetString("NotMerged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pull canceled..
        /// </summary>
        public static string PullCanceled {
            get {
                return ResourceManager.GetString("PullCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pull completed with errors.
        /// Use 'Incoming', 'Outgoing' and 'Conflicts' tabs to find the file(s) that failed..
        /// </summary>
        public static string PullFailure {
            get {
                return ResourceManager.GetString("PullFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Push canceled..
        /// </summary>
        public static string PushCanceled {
            get {
                return ResourceManager.GetString("PushCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на One or more of the changes being pushed conflict with changes 
        ///that others have already pushed.
        ///Please get the latest source (Update All) and merge your changes before pushing again..
        /// </summary>
        public static string PushConflicts {
            get {
                return ResourceManager.GetString("PushConflicts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Push is rejected by the server.
        /// </summary>
        public static string PushRejected {
            get {
                return ResourceManager.GetString("PushRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to rebase the current branch.
        /// </summary>
        public static string RebaseFailure {
            get {
                return ResourceManager.GetString("RebaseFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You have attempted to modify one or more references that have been changed by {0}. 
        ///Please get the latest source (Update All) for the file(s) {1}, merge your changes and push them again.
        /// </summary>
        public static string RemoteChanged {
            get {
                // Uses two placeholders, {0} and {1}; string.Format needs at least two arguments
                // here or it throws a FormatException.
                return ResourceManager.GetString("RemoteChanged", resourceCulture);
            }
        }
    }
}
