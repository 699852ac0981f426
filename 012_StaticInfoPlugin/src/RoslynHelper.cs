/*
 * Compiles a user-written C# file that supplies the members of an appearance type selector, and
 * can load the result into a separate application domain. The file text is pasted into a fixed
 * class template and compiled in memory against the core library and the assembly that defines
 * GameModel. Errors come back as text and are not thrown. LoadFile, which is used once per
 * instance, hands the emitted bytes to AssemblyCreatorHelper in a fresh domain and keeps the
 * returned object; TryLoadFile only checks that the file compiles, and disposing unloads the
 * domain.
 */
namespace StaticInfoPlugin
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Reflection;
    using System.Runtime.Remoting;

    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;

    internal class RoslynHelper : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Must match the namespace and class declared in the template below; LoadFile passes it to
        /// AssemblyCreatorHelper.Load together with the compiled bytes.
        /// </summary>
        public static readonly string s_typeName = "StaticInfoPluginRoslyn.AppearanceTypeSelector";
        /// <summary>
        /// The file's text replaces {0}, so it must consist of class members such as methods; the
        /// doubled braces are string.Format escapes for single braces, and braces inside the
        /// inserted text are not read as format items.
        /// </summary>
        private static readonly string s_fileContentTemplate = @"
                    using System;
                    using StaticInfoPlugin;
                    namespace StaticInfoPluginRoslyn
                    {{
                        public class AppearanceTypeSelector : MarshalByRefObject, IAppearanceTypeSelector
                        {{
                            {0}
                        }}
                    }}";


        private AppDomain _domain;
        private IAppearanceTypeSelector _appearanceTypeSelector;
        private bool _bDisposed = false;

        public IAppearanceTypeSelector AppearanceTypeSelector { get { return _appearanceTypeSelector; } private set { _appearanceTypeSelector = value; } }

        /// <summary>
        /// The method loads the file with specified source code, compiles it and if there are no errors, returns null. In case of compilation error, the string
        /// containing the error message is returned.
        /// </summary>
        public string LoadFile(string fileName)
        {
            if (_bDisposed) {
                throw new ObjectDisposedException("RoslyHelper");
            }

            // A failed compile or a caught exception leaves _domain null, so LoadFile can be
            // retried after errors; only a successful load blocks later calls.
            if (_domain != null) {
                throw new InvalidOperationException("Assembly already loaded. Only one call to LoadFile methods is allowed.");
            }

            try {
                using (var sr = File.OpenText(fileName)) {
                    SyntaxTree tree = CSharpSyntaxTree.ParseText(string.Format(s_fileContentTemplate, sr.ReadToEnd()));
                    // A random assembly name keeps each compilation distinct, and the two
                    // references limit the script to types from the core library and GameModel's
                    // assembly.
                    CSharpCompilation compilation = CSharpCompilation.Create(Path.GetRandomFileName())
                        .WithOptions(new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary))
                        .AddReferences(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
                        .AddReferences(MetadataReference.CreateFromFile(typeof(GameModel).Assembly.Location))
                        .AddSyntaxTrees(tree);

                    using (var ms = new MemoryStream()) {
                        var result = compilation.Emit(ms);
                        if (!result.Success) {
                            // Each error, or warning promoted to an error, becomes one line of the
                            // form Id: message, so any non-null return means failure.
                            var failures = result.Diagnostics.Where(diagnostic => diagnostic.IsWarningAsError || diagnostic.Severity == DiagnosticSeverity.Error);
                            var sb = new StringBuilder();
                            foreach (Diagnostic diagnostic in failures) {
                                sb.AppendLine(diagnostic.Id + ": " + diagnostic.GetMessage());
                            }

                            return sb.ToString();
                        }

                        ms.Seek(0, SeekOrigin.Begin);

                        // The domain is assigned before the assembly is loaded, so a failure after
                        // this point still needs the catch to clear it.
                        // The domain probes the plug-in's folder, so the script's reference to this
                        // assembly resolves wherever the host loaded the plug-in from.
                        _domain = AppDomain.CreateDomain(Path.GetRandomFileName(), null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(AssemblyCreatorHelper).Assembly.Location) });

                        byte[] bytes = ms.ToArray();
                        // The helper is instantiated inside the new domain rather than this one,
                        // and its Load receives the compiled bytes and the type name.
                        var helper = _domain.CreateInstanceAndUnwrap(typeof(AssemblyCreatorHelper).Assembly.FullName, typeof(AssemblyCreatorHelper).FullName) as AssemblyCreatorHelper;
                        var retVal = helper.Load(bytes, RoslynHelper.s_typeName);
                        // The as cast yields null when the returned object doesn't implement
                        // IAppearanceTypeSelector, and in that case LoadFile still returns null.
                        AppearanceTypeSelector = retVal as IAppearanceTypeSelector;
                    }
                }
            } catch (Exception ex) {
                _domain = null;
                AppearanceTypeSelector = null;
                // Any exception, such as a missing file or a failure while loading, is reported as
                // its message string in the same way as compile errors.
                return ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Runs the same template and compilation as LoadFile but creates no domain and loads
        /// nothing, so it only validates the file; it returns null on success and error text
        /// otherwise.
        /// </summary>
        public static string TryLoadFile(string fileName)
        {
            try {
                using (var sr = File.OpenText(fileName)) {
                    SyntaxTree tree = CSharpSyntaxTree.ParseText(string.Format(s_fileContentTemplate, sr.ReadToEnd()));
                    CSharpCompilation compilation = CSharpCompilation.Create(Path.GetRandomFileName())
                        .WithOptions(new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary))
                        .AddReferences(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
                        .AddReferences(MetadataReference.CreateFromFile(typeof(GameModel).Assembly.Location))
                        .AddSyntaxTrees(tree);

                    using (var ms = new MemoryStream()) {
                        var result = compilation.Emit(ms);
                        if (!result.Success) {
                            var failures = result.Diagnostics.Where(diagnostic => diagnostic.IsWarningAsError || diagnostic.Severity == DiagnosticSeverity.Error);
                            var sb = new StringBuilder();
                            foreach (Diagnostic diagnostic in failures) {
                                sb.AppendLine(diagnostic.Id + ": " + diagnostic.GetMessage());
                            }

                            return sb.ToString();
                        }
                    }
                }
            } catch (Exception ex) {
                return ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Unloads the domain at most once; the bDisposing argument does not change what is done.
        /// </summary>
        protected void Dispose(bool bDisposing)
        {
            if (!_bDisposed) {
                if (_domain != null) {
                    AppDomain.Unload(_domain);
                }

                _bDisposed = true;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (!_bDisposed) {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
