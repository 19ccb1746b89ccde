using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.CodeDom;
using ELDETEC.Radar;

namespace RadarWebNetMVC
{
    public class CustomCSharpCodeProvider : CSharpCodeProvider
    {
        public CustomCSharpCodeProvider()
        {
            AssemblyResolver.Init();
        }

        public CustomCSharpCodeProvider(IDictionary<String, String> providerOptions)
            : base(providerOptions)
        {
            AssemblyResolver.Init();
        }

        /// <summary>
        /// Every compiler obtained from this factory is the base compiler wrapped so references are
        /// completed before compiling.
        /// </summary>
        [Obsolete("Callers should not use the ICodeCompiler interface and should instead use the methods directly on the CodeDomProvider class.")]
        public override ICodeCompiler CreateCompiler()
        {
            return new CodeCompilerWrapper(base.CreateCompiler());
        }

        private sealed class CodeCompilerWrapper : ICodeCompiler
        {
            private readonly ICodeCompiler internalCompiler;

            public CodeCompilerWrapper(ICodeCompiler internalCompiler)
            {
                this.internalCompiler = internalCompiler;
            }

            /// <summary>
            /// The two core assemblies are always listed; the Folha and Ponto pairs are listed only
            /// when that module is installed, each check made at enumeration time.
            /// </summary>
            private IEnumerable<string> GetNomesAssembliesAdicionais()
            {
                yield return "ELDETEC.Core.dll";
                yield return "ELDETEC.Radar.dll";
                
                if (ELDETEC.Radar.RadarInstalacao.ModuloEstaInstalado(Modulo.Folha))
                {
                    yield return "ELDETEC.Radar.Folha.Objetos.dll";
                    yield return "ELDETEC.Radar.Folha.Biz.dll";
                }

                if (ELDETEC.Radar.RadarInstalacao.ModuloEstaInstalado(Modulo.Ponto))
                {
                    yield return "ELDETEC.Radar.Ponto.Objetos.dll";
                    yield return "ELDETEC.Radar.Ponto.Biz.dll";
                }
            }

            /// <summary>
            /// Matches by case-insensitive substring, so a full path ending in eldetec.core.dll
            /// counts as present for ELDETEC.Core.dll and blocks a second copy.
            /// </summary>
            private static bool IsReferenceInParameters(CompilerParameters options, string assembly)
            {
                foreach (string referencia in options.ReferencedAssemblies)
                {
                    if (referencia.IndexOf(assembly, StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Changes the caller's CompilerParameters in place, so the added references stay there
            /// afterwards; repeated calls add nothing new because each name is checked first.
            /// </summary>
            private void AddMissingReferences(CompilerParameters options)
            {
                // Every added assembly is taken from this one directory, whichever module it
                // belongs to.
                string diretorio = ELDETEC.Radar.RadarInstalacao.GetDiretorioModulo(Modulo.Empresa);
                foreach (var nomeAssembly in GetNomesAssembliesAdicionais())
                {
                    if (!IsReferenceInParameters(options, nomeAssembly))
                    {
                        options.ReferencedAssemblies.Add(Path.Combine(diretorio, nomeAssembly));
                    }
                }
            }

            /// <summary>
            /// Each entry point follows the same order, references first and then delegation, and
            /// returns the inner compiler's results untouched.
            /// </summary>
            CompilerResults ICodeCompiler.CompileAssemblyFromDom(CompilerParameters options, CodeCompileUnit compilationUnit)
            {
                AddMissingReferences(options);
                return internalCompiler.CompileAssemblyFromDom(options, compilationUnit);
            }

            CompilerResults ICodeCompiler.CompileAssemblyFromDomBatch(CompilerParameters options, CodeCompileUnit[] compilationUnits)
            {
                AddMissingReferences(options);
                return internalCompiler.CompileAssemblyFromDomBatch(options, compilationUnits);
            }

            CompilerResults ICodeCompiler.CompileAssemblyFromFile(CompilerParameters options, string fileName)
            {
                AddMissingReferences(options);
                return internalCompiler.CompileAssemblyFromFile(options, fileName);
            }

            CompilerResults ICodeCompiler.CompileAssemblyFromFileBatch(CompilerParameters options, string[] fileNames)
            {
                AddMissingReferences(options);
                return internalCompiler.CompileAssemblyFromFileBatch(options, fileNames);
            }

            CompilerResults ICodeCompiler.CompileAssemblyFromSource(CompilerParameters options, string source)
            {
                AddMissingReferences(options);
                return internalCompiler.CompileAssemblyFromSource(options, source);
            }

            CompilerResults ICodeCompiler.CompileAssemblyFromSourceBatch(CompilerParameters options, string[] sources)
            {
                AddMissingReferences(options);
                return internalCompiler.CompileAssemblyFromSourceBatch(options, sources);
            }
        }
    }
}
