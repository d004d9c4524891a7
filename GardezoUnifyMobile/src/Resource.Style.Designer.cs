namespace Gardezo.UnifyMobile {
    
    
    /// <summary>
    ///  
    /// (Auto generated class, do not change.)
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.3.3.31")]
    public partial class Resource {
        
        public partial class Style {
            private Style() {
            }
        }
    }
}
