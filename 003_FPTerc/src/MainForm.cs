/*
 * Edits third-party and group records: a group/third-party choice and a kind combo box decide
 * which tabs, panels, validators and inscription types are offered, and which record type the
 * editor creates. TrataTerceiro and TrataCaracteristica set Editor.RegistroType first, then
 * ExibeTiposInscricaoValidos builds an instance of that type to learn its accepted inscription
 * types, and UpdateTabCamposExtras maps the choice to an extra-fields process. A classification
 * tree and a grid list records; selecting nodes loads them into the editor, and saving rebuilds
 * both. Custom validators check codes, classifications and their parent group, inscriptions and
 * addresses, each from its own controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using ELDETEC;
using ELDETEC.Objetos;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Windows;
using ELDETEC.Windows;
using ELDETEC.Windows.Forms;
using ELDETEC.Windows.Forms.Validators;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Objetos.Helpers;
using ELDETEC.Radar.Folha.Windows;

namespace FPTerc
{
	/// <summary>
	/// Descrição resumida de MainForm.
	/// </summary>
	public partial class MainForm : RadarDataForm
	{
		#region Events Handlers

		/// <summary>
		/// Committing a new kind rebuilds the kind-specific layout at once, using the combo's enum
		/// value.
		/// </summary>
		private void caracteristicaComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			TrataCaracteristica((TipoTerceiro)caracteristicaComboBox.SelectedEnumValue);
		}

		#endregion
		
		/// <summary>
		/// The group radio button takes precedence over the kind. Only five kinds have their own
		/// process; every other kind, such as ProdutorRural or CooperativaTrabalho, falls back to
		/// the group process, exactly like a group record.
		/// </summary>
		private void UpdateTabCamposExtras()
		{
			if (grupoRadioButton.Checked)
			{
				this.CamposExtra.Processo = ProcessoIEx.EFPGrupoTerceiro;
			}
			else
			{
				switch (caracteristicaComboBox.TipoTerceiroSelecionado)
				{
					case TipoTerceiro.Alimentacao:
						{
							this.CamposExtra.Processo = ProcessoIEx.EFPTerceiroAlimentacao;
						}
						break;
					case TipoTerceiro.ContribuinteIndividual:
						{
							this.CamposExtra.Processo = ProcessoIEx.EFPTerceiroAutonomo;
						}
						break;
					case TipoTerceiro.PlanoSaude:
						{
							this.CamposExtra.Processo = ProcessoIEx.EFPTerceiroPlanoSaude;
						}
						break;
					case TipoTerceiro.Seguro:
						{
							this.CamposExtra.Processo = ProcessoIEx.EFPTerceiroSeguro;
						}
						break;
					case TipoTerceiro.Transporte:
						{
							this.CamposExtra.Processo = ProcessoIEx.EFPTerceiroTransporte;
						}
						break;
					default:
						{
							this.CamposExtra.Processo = ProcessoIEx.EFPGrupoTerceiro;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Window redrawing is locked around the many visibility changes so the form repaints once.
		/// A third party gets its layout from TrataCaracteristica for the current kind; a group
		/// loses the value, complement and dependents tabs and the provider and internship panels.
		/// </summary>
		private void TrataTerceiro(bool terceiro)
		{
			ELDETEC.Windows.Win32.LockWindowUpdate(this);
			terceiroPanel.Visible = terceiro;
			caracteristicaComboBox.Visible = terceiro;
			caracteristicaLabel.Visible = terceiro;
            retencaoIRPanel.Visible = terceiro;
			if (terceiro)
			{
				TrataCaracteristica((TipoTerceiro)caracteristicaComboBox.SelectedEnumValue);
			}
			else
			{
				if (tabControl.TabPages.Contains(valorTabPage))
					tabControl.TabPages.Remove(valorTabPage);

                prestadorPanel.Hide();
				TemTabComplemento = false;
				// From here the editor builds TerceiroGrupo records; the process update that
				// follows reads the radio buttons, so it gives the group process when the group
				// button is checked.
				Editor.RegistroType = typeof(TerceiroGrupo);
				UpdateTabCamposExtras();

                HabilitaTipoInformacoesEstagio(false);
			}
			ELDETEC.Windows.Win32.UnlockWindowUpdate();
		}

		private void ValidadoresTerceiro(bool terceiro)
		{
			// Group records have no address, so the address check is switched on only for third
			// parties; the transport, birth date and ID-card checks are switched off here and set
			// again for each kind in ValidadoresCaracteristica.
			this.enderecoValidator.Enabled = terceiro;
			if (!terceiro)
			{
				this.transportadorValidator.Enabled = false;
				this.nascimentoRequiredFieldValidator.Enabled = false;
				this.rgRequiredFieldValidator.Enabled = false;
			}
		}

		/// <summary>
		/// First resets every kind-specific element to a default: complement tabs removed, provider
		/// panel shown unless the kind is Nenhum, all provider fields and the account enabled,
		/// internship and contributor panels hidden. The first switch then picks the record type
		/// and, for three kinds, a value control; the second switch applies the kind's own layout.
		/// </summary>
		private void TrataCaracteristica(TipoTerceiro tipo)
		{
            TemTabComplemento = false;
            prestadorPanel.Visible = (tipo != TipoTerceiro.Nenhum);
            HabilitaSomenteContatoEMailPrestador(false);
            HabilitaConta();
            HabilitaTipoInformacoesEstagio(false);
            HabilitaTipoInformacoesContribuinte(false);

			// Stays null for every kind except Alimentacao, PlanoSaude and Seguro; at the end a
			// null control hides the value tab.
			Control valorControl = null;
			switch (tipo)
			{
				case TipoTerceiro.Alimentacao:
					{
						valorTabPage.Text = "Valores";
						valorControl = new AlimentacaoControl();
						Editor.RegistroType = typeof(Alimentacao);
					}
					break;
				case TipoTerceiro.ContribuinteIndividual:
					{
                        Editor.RegistroType = typeof(ContribuinteIndividual);
					}
					break;
				case TipoTerceiro.PlanoSaude:
					{
						valorTabPage.Text = "Complementos";
						valorControl = new PlanoSaudeControl();
						Editor.RegistroType = typeof(PlanoSaude);
					}
					break;
				case TipoTerceiro.Seguro:
					{
						valorTabPage.Text = "Valores";
						valorControl = new SeguroControl();
						Editor.RegistroType = typeof(Seguro);
					}
					break;
				case TipoTerceiro.Transporte:
					{
                        Editor.RegistroType = typeof(Transporte);
					}
					break;
				case TipoTerceiro.CooperativaTrabalho:
					{
						Editor.RegistroType = typeof(CooperativaTrabalho);
					}
					break;
				case TipoTerceiro.CooperativaTrabalhoMedico:
					{
						Editor.RegistroType = typeof(CooperativaTrabalhoMedico);
					}
					break;
				case TipoTerceiro.CooperativaTrabalhoOdontologica:
					{
						Editor.RegistroType = typeof(CooperativaTrabalhoOdontologica);
					}
					break;
				case TipoTerceiro.ProdutorRural:
					{
						Editor.RegistroType = typeof(ProdutorRural);
					}
					break;
                case TipoTerceiro.InformacoesEstagio:
					{
                        Editor.RegistroType = typeof(InformacoesEstagio);
                    }
					break;
                case TipoTerceiro.RecursosPatrocinio:
                    {
                        Editor.RegistroType = typeof(RecursosPatrocinio);
                    }
                    break;
				// Covers Nenhum and any kind not listed above.
				default:
					{
						Editor.RegistroType = typeof(PrestadorServico);
					}
					break;
			}

            {
                // Must run after the first switch because it builds an instance of
                // Editor.RegistroType; when that type accepts one inscription type it already
                // selects and locks it, and the switch below may override that.
                ExibeTiposInscricaoValidos();
                switch (tipo)
                {
                    case TipoTerceiro.InformacoesEstagio:
                        {
                            // Internship: CNPJ is fixed, FPAS, payment and IR fields are disabled,
                            // the internship panel opens with the teaching institution chosen, and
                            // the account is disabled and cleared to 0.
                            HabilitaESelecionaTipoInscricao(TipoInscricao.Cnpj);
                            HabilitaSomenteContatoEMailPrestador(true);
                            HabilitaTipoInformacoesEstagio(true);
                            HabilitaConta(false);
                        }
                        break;
                    case TipoTerceiro.ContribuinteIndividual:
                        {
                            // Individual contributor: complement and dependents tabs appear, the
                            // provider panel shown by the reset is hidden again, and CPF is fixed.
                            TemTabComplemento = true;
                            prestadorPanel.Hide();
                            HabilitaTipoInformacoesContribuinte(true);
                            HabilitaESelecionaTipoInscricao(TipoInscricao.Cpf);
                        }
                        break;
                    // Same as the internship case except that the internship panel stays hidden.
                    case TipoTerceiro.RecursosPatrocinio:
                        {
                            HabilitaESelecionaTipoInscricao(TipoInscricao.Cnpj);
                            HabilitaSomenteContatoEMailPrestador(true);
                            HabilitaTipoInformacoesEstagio(false);
                            HabilitaConta(false);
                        }
                        break;
                    default:
                        {
                            // The selection is reset to Nenhum and unlocked only when the combo
                            // holds more than two items; with two or fewer it keeps whatever
                            // selection and enabled state it had.
                            if (tipoInscricaoComboBox.Items.Count > 2)
                            {
                                tipoInscricaoComboBox.TipoInscricaoSelecionada = TipoInscricao.Nenhum;
                                tipoInscricaoComboBox.Enabled = true;
                            }
                        }
                        break;
                }

                // The account filter is reset on every kind change to the combined Normal and
                // Dependente flags.
                contaTextBox.Filtro.CaracteristicaConta = TipoCaracteristicaConta.Normal | TipoCaracteristicaConta.Dependente;

                // A fresh value control is created on each call, so the previous one is removed
                // before the new one is added.
                valorTabPage.Controls.Clear();
                // Assignment inside the condition: the tab is shown exactly when a value control
                // exists, and the same result decides whether to dock and add it.
                if (TemTabValor = (valorControl != null))
                {
                    valorControl.Dock = DockStyle.Fill;
                    valorTabPage.Controls.Add(valorControl);
                }
                // Runs last because it reads the kind and radio buttons as they now stand.
                UpdateTabCamposExtras();
            }

		}

        /// <summary>
        /// Hides from the inscription combo every type the current record type does not accept. If
        /// the type is not a TerceiroBase, the filter becomes an empty array and nothing is hidden.
        /// Example: accepted {Nenhum, Cpf} hides all other descriptions; after Nenhum is dropped
        /// one type remains, so Cpf is selected and the combo locked.
        /// </summary>
        private void ExibeTiposInscricaoValidos()
        {
            tipoInscricaoComboBox.Filtro = null;

            List<String> tiposInscricaoOcultos = new List<String>();
            var terceiro = Activator.CreateInstance(Editor.RegistroType) as TerceiroBase;
            var tiposAceitos = new List<TipoInscricao>();

            if (terceiro != null)
            {
                tiposAceitos.AddRange(terceiro.GetTiposInscricoes());
                var inscricoesOcultaveis = this.MontaDiferencas(tiposAceitos);
                foreach (var tipoInscricao in inscricoesOcultaveis)
                {
                    // The filter holds the types' description strings, not the enum values.
                    tiposInscricaoOcultos.Add(EnumHelper.GetDescricao(tipoInscricao));
                }
            }
            tipoInscricaoComboBox.Filtro = tiposInscricaoOcultos.ToArray();
            tiposAceitos.Remove(TipoInscricao.Nenhum);
            if (tiposAceitos.Count == 1)
            {
                HabilitaESelecionaTipoInscricao(tiposAceitos[0]);
            }
        }

        /// <summary>
        /// Set difference of all inscription types minus the accepted ones; Except yields distinct
        /// values and is evaluated lazily when the caller enumerates it.
        /// </summary>
        IEnumerable<TipoInscricao> MontaDiferencas(List<TipoInscricao> tiposInscricao) 
        {
            return TodosTiposInscricao.Except(tiposInscricao);
        }

        /// <summary>
        /// Disabling also sets the account id to 0, so no account stays selected while the field is
        /// disabled.
        /// </summary>
        private void HabilitaConta(bool habilita = true)
        {
            contaTextBox.Enabled = habilita;
            if (!habilita)
            {
                contaTextBox.IdConta = 0;
            }
        }

        private void HabilitaTipoInformacoesContribuinte(bool habilitar)
        {
            tipoContribuinteLabel.Visible = habilitar;
            contribuintePanel.Visible = habilitar;
        }

        /// <summary>
        /// Enabling preselects the teaching institution; disabling unchecks both options so neither
        /// stays chosen for other kinds.
        /// </summary>
        private void HabilitaTipoInformacoesEstagio(bool habilitar)
        {
            estagioPanel.Visible = habilitar;
            agenteIntegracaoRadioButton.Enabled = habilitar;
            instituicaoEnsinoRadioButton.Enabled = habilitar;
            if (habilitar)
            {
                instituicaoEnsinoRadioButton.Checked = true;
            }
            else
            {
                agenteIntegracaoRadioButton.Checked = false;
                instituicaoEnsinoRadioButton.Checked = false;
            }
        }

        /// <summary>
        /// Contact and e-mail are always enabled; a true flag disables only the FPAS, payment and
        /// IR retention fields.
        /// </summary>
        private void HabilitaSomenteContatoEMailPrestador(bool somenteContatoEMailPrestador)
        {
            contatoTextBox.Enabled = true;
            emailContatoTextBox.Enabled = true;
            fpasTextBox.Enabled = !somenteContatoEMailPrestador;
            pagamentoTextBox.Enabled = !somenteContatoEMailPrestador;
            retencaoIRTextBox.Enabled = !somenteContatoEMailPrestador;
        }

		/// <summary>
		/// Selects the given type and locks the combo; only the default branch of
		/// TrataCaracteristica unlocks it again.
		/// </summary>
		private void HabilitaESelecionaTipoInscricao(TipoInscricao tipoInscricao)
		{
			tipoInscricaoComboBox.TipoInscricaoSelecionada = (tipoInscricao);
			if (this.tipoInscricaoComboBox.Enabled) tipoInscricaoComboBox.Enabled = false;
		}

		/// <summary>
		/// Individual contributor, not cooperative: cargo, SEFIP category, occurrence, RG, birth
		/// date, transporter and inscription checks all on. Cooperative contributor: cargo, birth
		/// date and transporter on; SEFIP, occurrence, RG and inscription off. Any other kind: all
		/// contributor checks off, inscription on.
		/// </summary>
		private void ValidadoresCaracteristica(TipoTerceiro tipo, TipoContribuinteIndividual tipoContribuinte = TipoContribuinteIndividual.Nenhum)
		{
			cargoFieldValidator.Enabled = tipo == TipoTerceiro.ContribuinteIndividual;
			categoriaSEFIPFieldValidator.Enabled = tipo == TipoTerceiro.ContribuinteIndividual && tipoContribuinte != TipoContribuinteIndividual.Cooperativa;
			ocorrenciaFieldValidator.Enabled = tipo == TipoTerceiro.ContribuinteIndividual && tipoContribuinte != TipoContribuinteIndividual.Cooperativa;

			rgRequiredFieldValidator.Enabled = nascimentoRequiredFieldValidator.Enabled = transportadorValidator.Enabled = tipo == TipoTerceiro.ContribuinteIndividual;
			if ((tipo == TipoTerceiro.ContribuinteIndividual) && (tipoContribuinte == TipoContribuinteIndividual.Cooperativa))
				rgRequiredFieldValidator.Enabled = false;

			// By De Morgan this is false only for a cooperative individual contributor.
			inscricaoCustomValidator.Enabled = (tipo != TipoTerceiro.ContribuinteIndividual || tipoContribuinte != TipoContribuinteIndividual.Cooperativa);

			// FPAS and payment codes are required only for food, insurance and rural producer
			// records.
			bool codigosObrigatorios = (tipo == TipoTerceiro.Alimentacao
				|| tipo == TipoTerceiro.Seguro
				|| tipo == TipoTerceiro.ProdutorRural);
			codigoFPASFieldValidator.Enabled = codigosObrigatorios;
			codigoPagamentoFieldValidator.Enabled = codigosObrigatorios;
		}

		#region - Validators and Events handlers -
		/// <summary>
		/// Acts only while inserting: if the typed code lies in 1..65535 and a record with it
		/// exists, that record is loaded into the editor, so typing a taken code switches to
		/// editing it. Text such as 70000 exceeds the ushort range and changes nothing; the event
		/// is never cancelled.
		/// </summary>
		private void codigoTextBox_Validating(object sender, CancelEventArgs e)
		{
			string numeroText = Editor.EmInclusao ? codigoTextBox.Text : novoCodigoTextBox.Text;
			uint numero = Conversao.ParaUint(numeroText);

            if (numero != 0)
            {
                if (numero <= ushort.MaxValue)
                {
                    if (Editor.EmInclusao)
                    {
                        numero = Conversao.ParaUint(codigoTextBox.Text);
                        if ((numero > 0) && (numero <= ushort.MaxValue))
                        {
                            var terceiro = this.Editor.TerceiroBiz.Existe((ushort)numero);
                            if (terceiro != null)
                            {
                                this.Editor.EditaRegistros(new object[] { terceiro }, true);
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// The setter adds the value tab only when absent, so repeated true assignments never add
		/// it twice.
		/// </summary>
		private bool TemTabValor
		{
			get { return tabControl.TabPages.Contains(valorTabPage); }
			set { if (value) { if (!tabControl.TabPages.Contains(valorTabPage)) tabControl.TabPages.Add(valorTabPage); } else tabControl.TabPages.Remove(valorTabPage); }
		}
		/// <summary>
		/// Complement and dependents tabs are added and removed together, but the getter checks
		/// only the complement tab.
		/// </summary>
		private bool TemTabComplemento
		{
			get { return tabControl.TabPages.Contains(complementoTabPage); }
			set
			{
				if (value)
				{
					if (!this.tabControl.TabPages.Contains(this.complementoTabPage))
						this.tabControl.TabPages.Add(complementoTabPage);
					if (!this.tabControl.TabPages.Contains(this.dependentesTabPage))
						this.tabControl.TabPages.Add(dependentesTabPage);
				}
				else
				{
					if (this.tabControl.TabPages.Contains(complementoTabPage)) tabControl.TabPages.Remove(complementoTabPage);
					if (this.tabControl.TabPages.Contains(dependentesTabPage)) tabControl.TabPages.Remove(dependentesTabPage);
				}
				if (tabControl.TabPages.Contains(complementoTabPage) && complementoTabPage.Parent == null)
				{
					complementoTabPage.Parent = tabControl;
				}
			}
		}

		#region - Tree view events -
		/// <summary>
		/// Clears the fields and rebuilds the tree from scratch.
		/// </summary>
		private void atualizarToolStripButton_Click(object sender, EventArgs e)
		{
			LimpaCampos();
			treeView.Nodes.Clear();
			treeView.PopulateTree();
		}

		/// <summary>
		/// Each selected third party is wrapped in a Registro, and all are handed to the editor in
		/// one call.
		/// </summary>
		private void treeView_TerceiroAfterSelect(object sender, TerceiroTreeViewEventArgs e)
		{
			RegistroCollection listaRegistro = new RegistroCollection();
			foreach (var terceiro in e.TerceirosSelecionados)
			{
				listaRegistro.Add(new Registro(terceiro));
			}
			this.Editor.EditaRegistros(listaRegistro, true);
		}

		/// <summary>
		/// The current mask is kept before the dialog opens. On OK with a company open and a
		/// changed mask, every record in the tree is reclassified and saved, the grid shows the
		/// children of the selected node, the tree is rebuilt and the editor returns to inclusion;
		/// access settings are reloaded even when the mask is unchanged.
		/// </summary>
		private void propriedadesMenuItem_Click(object sender, EventArgs e)
		{
			// salva a máscara do grupo 
			String mascara = formasAcesso.MascaraClassificacao;

			PropriedadesForm propriedadesForm = new PropriedadesForm();
			if (propriedadesForm.ShowDialog() == DialogResult.OK && ELDETEC.Radar.RadarInstance.TemEmpresaAberta)
			{
				if (mascara != propriedadesForm.Mascara)
				{
					// An empty tree passes null, and the recursive rewrite then does nothing.
					this.TrocaClassificacaoTree(this.treeView.Nodes.Count > 0 ? this.treeView.Nodes[0] : null, propriedadesForm.Mascara);
					System.Collections.IList lista = new System.Collections.ArrayList();
					if (treeView.SelectedNode != null)
					foreach (TreeNode nodeFilho in treeView.SelectedNode.Nodes)
					{
						lista.Add(nodeFilho.Tag);
					}
					wkGrid.DataSource = lista;
					wkGrid.Reload();
					this.treeView.PopulateTree();

                    this.Editor.OnInclusao();

				}
				SetFormasAcesso(Editor.TerceiroBiz.LeFormasAcesso());
			}
		}

		/// <summary>
		/// Depth-first: a node's record is rewritten and saved before its children, and only
		/// records whose classification actually changed are written.
		/// </summary>
		private void TrocaClassificacaoTree(TreeNode node, string mascara)
		{
			if (node != null)
			{
				TerceiroBase terceiro = node.Tag as TerceiroBase;
				if (terceiro != null)
				{
					string classificacao = terceiro.Classificacao;
					ClassificacaoHelper.TrocaClassificacao(mascara, ref classificacao);
					if (classificacao != terceiro.Classificacao)
					{
						terceiro.Classificacao = classificacao;
						Editor.TerceiroBiz.Grava(ref terceiro);
					}
				}
				foreach (TreeNode filho in node.Nodes)
				{
					this.TrocaClassificacaoTree(filho, mascara);
				}
			}
		}

		private void tipoInscricaoValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
			// An inscription type is required unless a group is being edited.
			e.IsValid = (TipoInscricao)tipoInscricaoComboBox.SelectedEnumValue != TipoInscricao.Nenhum || grupoRadioButton.Checked;
		}

		private void dataCEIValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
			// A CEI inscription needs a date; DateTime.MinValue counts as no date entered. Other
			// types and groups pass.
			e.IsValid = (TipoInscricao)tipoInscricaoComboBox.SelectedEnumValue != TipoInscricao.Cei || CEIDataTextBox.Data != DateTime.MinValue || grupoRadioButton.Checked;
		}
		#region -- Validator do registro editor --
		//Validador para o ClassificacaoTextBox usado na tabela de terceiros.
		#region Events Handlers

		private void editor_RegistrosGravados(object sender, RegistroEventArgs e)
		{
			// After a save the tree and grid are rebuilt from the editor's data and the editor is
			// set up for the next inclusion.
			this.treeView.PopulateTree();
			wkGrid.DataSource = this.Editor.DataSource;
			wkGrid.Reload();
            this.Editor.OnInclusao();
		}

		#endregion
		/// <summary>
		/// Any exception from the lookup is treated as "not found", so callers see null for both a
		/// missing classification and a failed lookup.
		/// </summary>
		private TerceiroBase ClassificacaoExiste(string classificacao)
		{
			try
			{
				return Editor.TerceiroBiz.Existe(classificacao);
			}
			catch
			{
				return null;
			}
		}

		#region Events Handlers

		/// <summary>
		/// While inserting with a company open, typing a classification that already exists
		/// switches the editor to that record.
		/// </summary>
		private void classificacaoTextBox_Validated(object sender, EventArgs e)
		{
			if (this.Editor.EmInclusao && ELDETEC.Radar.RadarInstance.TemEmpresaAberta)
			{
				TerceiroBase terceiro = ClassificacaoExiste(classificacaoTextBox.Text);
				if (terceiro != null)
				{
					Editor.EditaRegistros(terceiro);
				}
			}
		}

		/// <summary>
		/// Two stages: the classification must be free or belong to the current record (same Id);
		/// then its parent, the text before the last dot, must exist and be a group. Example: 1.2.3
		/// needs 1.2 to be a TerceiroGroup record; a top-level value with no dot keeps the first
		/// stage's result.
		/// </summary>
		private void classificacaoValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
			TerceiroBase terceiro = Editor.RegistroAtual as TerceiroBase;
			e.ErrorMessage = "Esta classificação já existe.";
			TerceiroBase existe = ClassificacaoExiste(this.classificacaoTextBox.Text);
			// Assignment inside the condition; the message is switched before the parent check so
			// a failure there reports the parent message.
			if (e.IsValid = (existe == null) || ((existe.Id == terceiro.Id)))
			{
				//Se a classificação nao existe, verifica a existencia do superior.
				e.ErrorMessage = "Esta classificação não possui um nível superior válido";
				try
				{
					string classificacao = this.classificacaoTextBox.Text;
					int pos = classificacao.LastIndexOf(".");
					if (pos >= 0)
					{
						classificacao = classificacao.Substring(0, pos);
						existe = ClassificacaoExiste(classificacao);
						e.IsValid = ((existe != null) && (existe is TerceiroGrupo));
					}
				}
				catch
				{
					e.IsValid = false;
				}
			}
		}

		/// <summary>
		/// Empty text fails; the text must parse as a non-zero ushort that no other record uses, or
		/// equal the current code. Any parse failure, for example 70000 or letters, reports the
		/// size message.
		/// </summary>
		private void novoCodigoValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
			if (this.novoCodigoTextBox.Text == "")
			{
				e.ErrorMessage = "É necessário informar um código";
				e.IsValid = false;
			}
			else
			{
				try
				{
					ushort codigo = ushort.Parse(novoCodigoTextBox.Text);
					if (codigo != 0)
					{
						e.ErrorMessage = "Este código já existe.";
						e.IsValid = Editor.TerceiroBiz.Existe(codigo) == null || novoCodigoTextBox.Text == codigoTextBox.Text;
					}
					else
					{
						e.ErrorMessage = "O código não pode ser 0(zero)";
						e.IsValid = false;
					}
				}
				catch
				{
					e.IsValid = false;
					e.ErrorMessage = "O código possui um valor que excede o tamanho permitido";
				}
			}
			// A disabled box always passes, overriding any failure found above.
			e.IsValid |= !novoCodigoTextBox.Enabled;
		}

		private void caracteristicaValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
			// A kind is required unless a group is being edited.
			e.IsValid = grupoRadioButton.Checked || (TipoTerceiro)caracteristicaComboBox.SelectedEnumValue != TipoTerceiro.Nenhum;
		}

		private void enderecoValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
            // Fails when no street type is selected at all, or when it is Nenhum while address
            // text is present; Nenhum with an empty address passes.
            if ((tipoLogradouroComboBox.SelectedEnumValue == null) ||
                ((((TipoLogradouro)tipoLogradouroComboBox.SelectedEnumValue) == TipoLogradouro.Nenhum) && (!string.IsNullOrEmpty(enderecoTextBox.Text))))
			{
				e.IsValid = false;
			}
		}

		/// <summary>
		/// Each dot-separated level must parse as a non-zero ushort. 1..2 fails on the empty level;
		/// a zero level stops the loop, while a parse failure keeps checking, so a.0 ends with the
		/// zero message.
		/// </summary>
		private void classificacaoFormatacaoValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
			if (this.classificacaoTextBox.Text.Length > 0)
			{
				foreach (var textoNivel in this.classificacaoTextBox.Text.Split('.'))
				{
					try
					{
						ushort nivel = ushort.Parse(textoNivel);
						if (nivel == 0)
						{
							e.ErrorMessage = "A classificação nao pode ser 0(zero)";
							e.IsValid = false;
							break;
						}
					}
					catch
					{
						e.ErrorMessage = "Classificação inválida.";
						e.IsValid = false;
					}
				}
			}
		}

		/// <summary>
		/// Third parties only: an all-zero inscription fails with the required message and returns
		/// before the check digit is tested.
		/// </summary>
		private void inscricaoCustomValidator_CustomValidation(object sender, CustomValidationEventArgs e)
		{
			e.IsValid = true;

			if (!grupoRadioButton.Checked)
			{
				if (InscricaoHelper.EhInscricaoZerada(inscricaoMascaraTextBox.Text))	
				{
					e.IsValid = false;
					e.ErrorMessage = "É necessário informar uma inscrição";
					return;
				}
				if (!inscricaoMascaraTextBox.DigitoValido())
				{
					e.IsValid = false;
					e.ErrorMessage = "É necessário informar uma inscrição válida";
				}

			}
		}

		/// <summary>
		/// Reformats the typed classification to the box's mask using the same helper that
		/// reclassifies records when the mask changes.
		/// </summary>
		private void classificacaoTextBox_Validating(object sender, CancelEventArgs e)
		{
			string classificacao = this.classificacaoTextBox.Text;
			ClassificacaoHelper.TrocaClassificacao(this.classificacaoTextBox.Mascara, ref classificacao);
			this.classificacaoTextBox.Text = classificacao;
		}

		#endregion
		#endregion

		#endregion
		#endregion
		/// <summary>
		/// The root node lists every record. A record node that is not a group is replaced by its
		/// parent, so the grid shows it with its siblings; a group node, or one with no tag, shows
		/// its own children.
		/// </summary>
		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			var lista = new System.Collections.ArrayList();
			var node = e.Node;
			if (node == this.treeView.Nodes[0])
			{
				lista.AddRange(this.Editor.TerceiroBiz.Busca(null));
			}
			else
			{
				if ((node.Tag != null) && (node.Tag.GetType() != typeof(TerceiroGrupo)))
					node = e.Node.Parent;

				foreach (TreeNode filho in node.Nodes)
					lista.Add(filho.Tag);
			}
			wkGrid.DataSource = lista;
			wkGrid.Reload();
		}

		/// <summary>
		/// Linear scan from 1 for the lowest unused code, one lookup per value: with 1, 2 and 4
		/// taken it returns 3. Returns 0 when no company is open.
		/// </summary>
		private ushort SugereCodigo()
		{
			if (Editor.TerceiroBiz.TemEmpresaAberta)
			{
				for (ushort i = 1; i <= ushort.MaxValue; i++)
				{
					if (Editor.TerceiroBiz.Existe(i) == null)
					{
						return i;
					}
				}
			}
			return 0;
		}

        /// <summary>
        /// When an existing group's classification changes, it fails if any other record's
        /// classification starts with the old one: changing 1.2 while 1.2.1 exists is rejected.
        /// </summary>
        private void classificacaoFilhosValidator_CustomValidation(object sender, CustomValidationEventArgs e)
        {
            if (!terceiroRadioButton.Checked && !Editor.EmInclusao)
            {
                TerceiroBase terceiro = Editor.RegistroAtual as TerceiroBase;
                string classificacaoAnterior = terceiro.Classificacao;
                if (classificacaoAnterior != this.classificacaoTextBox.Text)
                {
                    System.Collections.IList registros = Editor.DataSource as System.Collections.IList;
                    foreach (TerceiroBase registro in registros)
                    {
                        if ((registro != terceiro) && (registro.Classificacao.IndexOf(classificacaoAnterior) == 0))
                        {
                            e.IsValid = false;
                            break;
                        }
                    }
                }
            }
        }

        private bool UtilizaCodigoProprio
        { 
            // False while the access settings have not been loaded.
            get{ return !(formasAcesso == null) && formasAcesso.UtilizaCodigoProprio; }
        }

        void limparToolStripButton_Click(Object sender, EventArgs e)
        {
            this.LimpaCampos();
        }
	}
}
