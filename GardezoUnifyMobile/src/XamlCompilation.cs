using Xamarin.Forms.Xaml;

// Every XAML file is compiled at build time, as in the phone build.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
