/*
 * Checks how the third-party screen moves between records. Selecting tree nodes fills the grid and
 * editor, the refresh handler clears and rebuilds, and the properties dialog applies a new
 * classification mask to every stored record. Each test opens a fresh Tela over the seed groups
 * and parties and runs the form's handlers by name.
 */
using System.Linq;
using System.Windows.Forms;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Windows;
using Xunit;

namespace FPTerc.Tests
{
    [Collection("Tela")]
    public class NavegacaoTests
    {
        /// <summary>
        /// Reads the name column, index 2 of each grid row.
        /// </summary>
        static string[] Nomes(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value).ToArray();
        }

        [Fact]
        public void Arvore_RaizListaTodosGrupoOsFilhosTerceiroOsIrmaos_ECarregaOEditor()
        {
            using (var tela = new Tela())
            {
                var tree = tela.C<TreeView>("treeView");
                var grid = tela.C<DataGridView>("wkGrid");
                // The root, then the group 1.01 - Serviços two levels down, then its first party,
                // ACME Ltda.
                TreeNode raiz = tree.Nodes[0], grupo = raiz.Nodes[0].Nodes[0], acme = grupo.Nodes[0];
                Assert.Equal("1.01 - Serviços", grupo.Text);
                Assert.Equal(new[] { "1.01.001 - ACME Ltda", "1.01.002 - Beta" }, grupo.Nodes.Cast<TreeNode>().Select(n => n.Text));

                // A group lists its own children in the grid and is loaded for editing.
                tree.SelectedNode = grupo;
                Assert.Equal(new[] { "ACME Ltda", "Beta" }, Nomes(grid));
                Assert.False(tela.Editor.EmInclusao);
                Assert.Equal("Serviços", tela.C<TextBox>("nomeTextBox").Text);

                // A party lists its siblings (the same two rows) and loads itself.
                tree.SelectedNode = acme;
                Assert.Equal(new[] { "ACME Ltda", "Beta" }, Nomes(grid));
                Assert.Equal("ACME Ltda", tela.C<TextBox>("nomeTextBox").Text);

                // The root lists all four seed records and returns the editor to insertion.
                tree.SelectedNode = raiz;
                Assert.Equal(new[] { "Prestadores", "Serviços", "ACME Ltda", "Beta" }, Nomes(grid));
                Assert.True(tela.Editor.EmInclusao);
                Assert.Equal("", tela.C<TextBox>("nomeTextBox").Text);
            }
        }

        [Fact]
        public void Atualizar_LimpaOsCamposERefazAArvore()
        {
            using (var tela = new Tela())
            {
                tela.Digita("codigoTextBox", "3");
                tela.Chama("atualizarToolStripButton_Click", tela.Form, System.EventArgs.Empty);

                Assert.True(tela.Editor.EmInclusao);
                Assert.Equal("", tela.C<TextBox>("nomeTextBox").Text);
                // After refresh only the root Terceiros remains at the top level, even though
                // record 3 was loaded.
                Assert.Equal("Terceiros", Assert.Single(tela.C<TreeView>("treeView").Nodes.Cast<TreeNode>()).Text);
            }
        }

        [Fact]
        public void Propriedades_NovaMascaraReescreveEGravaAsClassificacoes()
        {
            using (var tela = new Tela())
            {
                tela.Digita("codigoTextBox", "3");
                var tree = tela.C<TreeView>("treeView");
                tree.TopNode = tree.Nodes[0].Nodes[0].Nodes[0].Nodes[1]; // a tree scrolled down
                // Polls every 100 ms until the properties dialog is open, then stops so it acts
                // only once. It sets the mask 99.999.9999, turns off the own-code option and
                // presses OK.
                var timer = new Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    var dialogo = Application.OpenForms.OfType<PropriedadesForm>().FirstOrDefault();
                    if (dialogo == null)
                        return;
                    timer.Stop();
                    dialogo.mascaraTextBox.Text = "99.999.9999";
                    dialogo.utilizaCodigoProprioCheckBox.Checked = false;
                    dialogo.okButton.PerformClick();
                };
                timer.Start();
                tela.Chama("propriedadesMenuItem_Click", tela.Form, System.EventArgs.Empty);

                // Every stored classification is rewritten to the new level widths: 1 becomes 01,
                // 1.01 becomes 01.001, and 1.01.001 becomes 01.001.0001.
                Assert.Equal(new[] { "01", "01.001", "01.001.0001", "01.001.0002" },
                    new[] { 1, 2, 3, 4 }.Select(id => tela.LeGravado((ushort)id).Classificacao));
                Assert.Equal("01.001 - Serviços", tela.C<TreeView>("treeView").Nodes[0].Nodes[0].Nodes[0].Text);
                Assert.True(tela.Editor.EmInclusao);
                Assert.Equal("99.999.9999", tela.C<ClassificacaoTextBox>("classificacaoTextBox").Mascara);
                // With own codes off, the new-code box is disabled and proposes 5, the code after
                // the four seed records.
                tela.Chama("limparToolStripButton_Click", tela.Form, System.EventArgs.Empty);
                Assert.False(tela.C<TextBox>("novoCodigoTextBox").Enabled);
                Assert.Equal("5", tela.C<TextBox>("novoCodigoTextBox").Text);
                // The new mask pads typed input too, so 1.1.7 becomes 01.001.0007.
                tela.Digita("classificacaoTextBox", "1.1.7");
                Assert.Equal("01.001.0007", tela.C<TextBox>("classificacaoTextBox").Text);
            }
        }
    }
}
