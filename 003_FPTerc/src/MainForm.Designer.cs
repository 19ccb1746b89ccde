using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ELDETEC.Objetos;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Windows;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Windows;
using ELDETEC.Windows.Forms;
using ELDETEC.Windows.Forms.Validators;

namespace FPTerc
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		private MainMenu mainMenu;
		private MenuItem arquivoMenuItem;
		private MenuItem propriedadesMenuItem;
		private MenuItem sairMenuItem;
		private ToolStrip toolStrip;
		private ToolStripButton gravarToolStripButton;
		private ToolStripButton limparToolStripButton;
		private ToolStripButton atualizarToolStripButton;
		private TerceiroTreeView treeView;
		private Panel direitaPanel;
		private WKGrid wkGrid;
		private TabControl tabControl;
		private TabPage geralTabPage;
		private TabPage valorTabPage;
		private TabPage complementoTabPage;
		private TabPage dependentesTabPage;
		private TabPage camposExtraTabPage;

		private Label codigoLabel;
		private TextBox codigoTextBox;
		private Label novoCodigoLabel;
		private TextBox novoCodigoTextBox;
		private RadioButton grupoRadioButton;
		private RadioButton terceiroRadioButton;
		private Label classificacaoLabel;
		private ClassificacaoTextBox classificacaoTextBox;
		private Label nomeLabel;
		private TextBox nomeTextBox;
		private Label caracteristicaLabel;
		private TipoTerceiroComboBox caracteristicaComboBox;
		private Label tipoContribuinteLabel;
		private Panel contribuintePanel;
		private EnumComboBox tipoContribuinteComboBox;

		private Panel terceiroPanel;
		private Label tipoInscricaoLabel;
		private TipoInscricaoComboBox tipoInscricaoComboBox;
		private Label inscricaoLabel;
		private InscricaoMascaraTextBox inscricaoMascaraTextBox;
		private Label dataCEILabel;
		private DateTextBox CEIDataTextBox;
		private Label logradouroLabel;
		private EnumComboBox tipoLogradouroComboBox;
		private TextBox enderecoTextBox;
		private Label contaLabel;
		private ContaTextBox contaTextBox;
		private Panel estagioPanel;
		private RadioButton agenteIntegracaoRadioButton;
		private RadioButton instituicaoEnsinoRadioButton;

		private Panel prestadorPanel;
		private Label contatoLabel;
		private TextBox contatoTextBox;
		private Label emailContatoLabel;
		private TextBox emailContatoTextBox;
		private Label fpasLabel;
		private TextBox fpasTextBox;
		private Label pagamentoLabel;
		private TextBox pagamentoTextBox;
		private Panel retencaoIRPanel;
		private Label retencaoIRLabel;
		private TextBox retencaoIRTextBox;

		private Label cargoLabel;
		private TextBox cargoTextBox;
		private Label categoriaSEFIPLabel;
		private TextBox categoriaSEFIPTextBox;
		private Label ocorrenciaLabel;
		private TextBox ocorrenciaTextBox;
		private Label rgLabel;
		private TextBox rgTextBox;
		private Label nascimentoLabel;
		private DateTextBox nascimentoDateTextBox;
		private Label transportadorLabel;
		private TextBox transportadorTextBox;

		private TerceiroEditor editor;
		private CustomValidator novoCodigoValidator;
		private CustomValidator classificacaoFormatacaoValidator;
		private CustomValidator classificacaoValidator;
		private CustomValidator classificacaoFilhosValidator;
		private CustomValidator caracteristicaValidator;
		private CustomValidator tipoInscricaoValidator;
		private CustomValidator inscricaoCustomValidator;
		private CustomValidator dataCEIValidator;
		private CustomValidator enderecoValidator;
		private RequiredFieldValidator cargoFieldValidator;
		private RequiredFieldValidator categoriaSEFIPFieldValidator;
		private RequiredFieldValidator ocorrenciaFieldValidator;
		private RequiredFieldValidator rgRequiredFieldValidator;
		private RequiredFieldValidator nascimentoRequiredFieldValidator;
		private RequiredFieldValidator transportadorValidator;
		private RequiredFieldValidator codigoFPASFieldValidator;
		private RequiredFieldValidator codigoPagamentoFieldValidator;

		private FormasAcessoTerceiro formasAcesso;

		public MainForm()
		{
			InitializeComponent();

			editor.TerceiroBiz = new TerceiroBiz(RadarInstance.EmpresaAtual);
			treeView.TerceiroBiz = editor.TerceiroBiz;
			editor.DataSource = editor.TerceiroBiz.Busca(null);
			SetFormasAcesso(Editor.TerceiroBiz.LeFormasAcesso());

			terceiroRadioButton.Checked = true;
			TrataTerceiro(true);
			ValidadoresTerceiro(true);
			ValidadoresCaracteristica(TipoTerceiro.Nenhum);

			treeView.PopulateTree();
			wkGrid.DataSource = Editor.DataSource;
			wkGrid.Reload();
			Editor.OnInclusao();
		}

		private TerceiroEditor Editor
		{
			get { return editor; }
		}

		private IEnumerable<TipoInscricao> TodosTiposInscricao
		{
			get { return Enum.GetValues(typeof(TipoInscricao)).Cast<TipoInscricao>(); }
		}

		private TipoContribuinteIndividual TipoContribuinteSelecionado
		{
			get { return (TipoContribuinteIndividual)tipoContribuinteComboBox.SelectedEnumValue; }
		}

		private void SetFormasAcesso(FormasAcessoTerceiro formasAcesso)
		{
			this.formasAcesso = formasAcesso;
			classificacaoTextBox.Mascara = formasAcesso.MascaraClassificacao;
		}

		private void LimpaCampos()
		{
			Editor.OnInclusao();
		}

		private void gravarToolStripButton_Click(object sender, EventArgs e)
		{
			if (!editor.Grava())
				MessageBox.Show(this, string.Join(Environment.NewLine, editor.Erros), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void sairMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void grupoRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			bool terceiro = !grupoRadioButton.Checked;
			TrataTerceiro(terceiro);
			ValidadoresTerceiro(terceiro);
			if (terceiro)
				ValidadoresCaracteristica(caracteristicaComboBox.TipoTerceiroSelecionado, TipoContribuinteSelecionado);
		}

		private void caracteristica_ValidadoresChanged(object sender, EventArgs e)
		{
			ValidadoresCaracteristica(caracteristicaComboBox.TipoTerceiroSelecionado, TipoContribuinteSelecionado);
		}

		private void tipoInscricaoComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			inscricaoMascaraTextBox.TipoInscricao = tipoInscricaoComboBox.TipoInscricaoSelecionada;
		}

		private void editor_Incluindo(object sender, RegistroEventArgs e)
		{
			codigoTextBox.Text = "";
			TrataTerceiro(!grupoRadioButton.Checked);
			if (!grupoRadioButton.Checked)
				ValidadoresCaracteristica(caracteristicaComboBox.TipoTerceiroSelecionado, TipoContribuinteSelecionado);
			novoCodigoTextBox.Enabled = UtilizaCodigoProprio;
			novoCodigoTextBox.Text = UtilizaCodigoProprio ? "" : SugereCodigo().ToString();
		}

		private void editor_RegistroExibindo(object sender, RegistroEventArgs e)
		{
			TerceiroBase registro = (TerceiroBase)e.Registro;
			bool terceiro = !(registro is TerceiroGrupo);
			ContribuinteIndividual contribuinte = registro as ContribuinteIndividual;

			codigoTextBox.Text = registro.Id.ToString();
			novoCodigoTextBox.Enabled = true;
			grupoRadioButton.Checked = !terceiro;
			terceiroRadioButton.Checked = terceiro;
			caracteristicaComboBox.SelectedEnumValue = registro.GetTipoTerceiro();
			TrataTerceiro(terceiro);
			ValidadoresTerceiro(terceiro);
			if (terceiro)
				ValidadoresCaracteristica(registro.GetTipoTerceiro(), contribuinte == null ? TipoContribuinteIndividual.Nenhum : contribuinte.TipoContribuinte);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private static Label NovoLabel(string texto, int x, int y)
		{
			return new Label { Text = texto, Location = new Point(x, y + 3), AutoSize = true };
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu = new MainMenu(this.components);
			this.arquivoMenuItem = new MenuItem("&Arquivo");
			this.propriedadesMenuItem = new MenuItem("&Propriedades...");
			this.sairMenuItem = new MenuItem("&Sair");
			this.toolStrip = new ToolStrip();
			this.gravarToolStripButton = new ToolStripButton("Gravar");
			this.limparToolStripButton = new ToolStripButton("Limpar");
			this.atualizarToolStripButton = new ToolStripButton("Atualizar");
			this.treeView = new TerceiroTreeView();
			this.direitaPanel = new Panel();
			this.wkGrid = new WKGrid();
			this.tabControl = new TabControl();
			this.geralTabPage = new TabPage("Geral");
			this.valorTabPage = new TabPage("Valores");
			this.complementoTabPage = new TabPage("Complemento");
			this.dependentesTabPage = new TabPage("Dependentes");
			this.camposExtraTabPage = new TabPage("Campos extras");
			this.editor = new TerceiroEditor(this);

			this.SuspendLayout();

			// mainMenu
			this.arquivoMenuItem.MenuItems.AddRange(new MenuItem[] { this.propriedadesMenuItem, this.sairMenuItem });
			this.mainMenu.MenuItems.Add(this.arquivoMenuItem);
			this.propriedadesMenuItem.Click += new EventHandler(this.propriedadesMenuItem_Click);
			this.sairMenuItem.Click += new EventHandler(this.sairMenuItem_Click);

			// toolStrip
			this.toolStrip.Items.AddRange(new ToolStripItem[] { this.gravarToolStripButton, this.limparToolStripButton, this.atualizarToolStripButton });
			this.gravarToolStripButton.Click += new EventHandler(this.gravarToolStripButton_Click);
			this.limparToolStripButton.Click += new EventHandler(this.limparToolStripButton_Click);
			this.atualizarToolStripButton.Click += new EventHandler(this.atualizarToolStripButton_Click);

			// treeView
			this.treeView.Dock = DockStyle.Left;
			this.treeView.Width = 270;
			this.treeView.HideSelection = false;
			this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.TerceiroAfterSelect += new EventHandler<TerceiroTreeViewEventArgs>(this.treeView_TerceiroAfterSelect);

			// wkGrid
			this.wkGrid.Dock = DockStyle.Fill;
			this.wkGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Código", DataPropertyName = "Id", Width = 70 });
			this.wkGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Classificação", DataPropertyName = "Classificacao", Width = 130 });
			this.wkGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Nome", DataPropertyName = "Nome", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });

			// tabControl
			this.tabControl.Dock = DockStyle.Top;
			this.tabControl.Height = 360;
			this.tabControl.TabPages.AddRange(new TabPage[] { this.geralTabPage, this.valorTabPage, this.complementoTabPage, this.dependentesTabPage, this.camposExtraTabPage });
			this.direitaPanel.Dock = DockStyle.Fill;
			this.direitaPanel.Controls.Add(this.wkGrid);
			this.direitaPanel.Controls.Add(this.tabControl);

			// geralTabPage
			this.codigoLabel = NovoLabel("Código:", 8, 12);
			this.codigoTextBox = new TextBox { Location = new Point(120, 12), Width = 70 };
			this.codigoTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.codigoTextBox_Validating);
			this.novoCodigoLabel = NovoLabel("Novo código:", 205, 12);
			this.novoCodigoTextBox = new TextBox { Location = new Point(290, 12), Width = 70 };
			this.grupoRadioButton = new RadioButton { Text = "Grupo", Location = new Point(400, 10), Size = new Size(75, 24) };
			this.grupoRadioButton.CheckedChanged += new EventHandler(this.grupoRadioButton_CheckedChanged);
			this.terceiroRadioButton = new RadioButton { Text = "Terceiro", Location = new Point(480, 10), Size = new Size(90, 24) };
			this.classificacaoLabel = NovoLabel("Classificação:", 8, 40);
			this.classificacaoTextBox = new ClassificacaoTextBox { Location = new Point(120, 40), Width = 120 };
			this.classificacaoTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.classificacaoTextBox_Validating);
			this.classificacaoTextBox.Validated += new EventHandler(this.classificacaoTextBox_Validated);
			this.nomeLabel = NovoLabel("Nome:", 255, 40);
			this.nomeTextBox = new TextBox { Location = new Point(300, 40), Width = 380 };
			this.caracteristicaLabel = NovoLabel("Característica:", 8, 68);
			this.caracteristicaComboBox = new TipoTerceiroComboBox { Location = new Point(120, 68), Width = 250 };
			this.caracteristicaComboBox.SelectionChangeCommitted += new EventHandler(this.caracteristicaComboBox_SelectionChangeCommitted);
			this.caracteristicaComboBox.SelectionChangeCommitted += new EventHandler(this.caracteristica_ValidadoresChanged);
			this.tipoContribuinteLabel = NovoLabel("Tipo de contribuinte:", 385, 2);
			this.contribuintePanel = new Panel { Location = new Point(505, 0), Size = new Size(180, 26) };
			this.tipoContribuinteComboBox = new EnumComboBox { EnumType = typeof(TipoContribuinteIndividual), Location = new Point(0, 2), Width = 175 };
			this.tipoContribuinteComboBox.SelectionChangeCommitted += new EventHandler(this.caracteristica_ValidadoresChanged);
			this.contribuintePanel.Controls.Add(this.tipoContribuinteComboBox);

			// terceiroPanel
			this.terceiroPanel = new Panel { Location = new Point(0, 66), Size = new Size(700, 118) };
			this.tipoInscricaoLabel = NovoLabel("Tipo de inscrição:", 8, 30);
			this.tipoInscricaoComboBox = new TipoInscricaoComboBox { Location = new Point(120, 30), Width = 90 };
			this.tipoInscricaoComboBox.SelectedIndexChanged += new EventHandler(this.tipoInscricaoComboBox_SelectedIndexChanged);
			this.inscricaoLabel = NovoLabel("Inscrição:", 222, 30);
			this.inscricaoMascaraTextBox = new InscricaoMascaraTextBox { Location = new Point(290, 30), Width = 150 };
			this.dataCEILabel = NovoLabel("Data do CEI:", 455, 30);
			this.CEIDataTextBox = new DateTextBox { Location = new Point(540, 30), Width = 90 };
			this.logradouroLabel = NovoLabel("Logradouro:", 8, 58);
			this.tipoLogradouroComboBox = new EnumComboBox { EnumType = typeof(TipoLogradouro), Location = new Point(120, 58), Width = 90 };
			this.enderecoTextBox = new TextBox { Location = new Point(222, 58), Width = 408 };
			this.contaLabel = NovoLabel("Conta:", 8, 86);
			this.contaTextBox = new ContaTextBox { Location = new Point(120, 86), Width = 90 };
			this.estagioPanel = new Panel { Location = new Point(222, 84), Size = new Size(420, 28) };
			this.agenteIntegracaoRadioButton = new RadioButton { Text = "Agente de integração", Location = new Point(0, 2), Size = new Size(170, 24) };
			this.instituicaoEnsinoRadioButton = new RadioButton { Text = "Instituição de ensino", Location = new Point(180, 2), Size = new Size(170, 24) };
			this.estagioPanel.Controls.AddRange(new Control[] { this.agenteIntegracaoRadioButton, this.instituicaoEnsinoRadioButton });
			this.terceiroPanel.Controls.AddRange(new Control[] { this.tipoContribuinteLabel, this.contribuintePanel,
				this.tipoInscricaoLabel, this.tipoInscricaoComboBox, this.inscricaoLabel, this.inscricaoMascaraTextBox,
				this.dataCEILabel, this.CEIDataTextBox, this.logradouroLabel, this.tipoLogradouroComboBox, this.enderecoTextBox, this.contaLabel, this.contaTextBox, this.estagioPanel });

			// prestadorPanel
			this.prestadorPanel = new Panel { Location = new Point(0, 186), Size = new Size(700, 58) };
			this.contatoLabel = NovoLabel("Contato:", 8, 0);
			this.contatoTextBox = new TextBox { Location = new Point(120, 0), Width = 200 };
			this.emailContatoLabel = NovoLabel("E-mail:", 335, 0);
			this.emailContatoTextBox = new TextBox { Location = new Point(390, 0), Width = 240 };
			this.fpasLabel = NovoLabel("Código FPAS:", 8, 28);
			this.fpasTextBox = new TextBox { Location = new Point(120, 28), Width = 90 };
			this.pagamentoLabel = NovoLabel("Código de pagamento:", 222, 28);
			this.pagamentoTextBox = new TextBox { Location = new Point(360, 28), Width = 90 };
			this.prestadorPanel.Controls.AddRange(new Control[] { this.contatoLabel, this.contatoTextBox, this.emailContatoLabel, this.emailContatoTextBox,
				this.fpasLabel, this.fpasTextBox, this.pagamentoLabel, this.pagamentoTextBox });

			// retencaoIRPanel
			this.retencaoIRPanel = new Panel { Location = new Point(0, 246), Size = new Size(700, 28) };
			this.retencaoIRLabel = NovoLabel("Retenção de IR (%):", 8, 0);
			this.retencaoIRTextBox = new TextBox { Location = new Point(120, 0), Width = 90 };
			this.retencaoIRPanel.Controls.AddRange(new Control[] { this.retencaoIRLabel, this.retencaoIRTextBox });

			this.geralTabPage.Controls.AddRange(new Control[] { this.codigoLabel, this.codigoTextBox, this.novoCodigoLabel, this.novoCodigoTextBox,
				this.grupoRadioButton, this.terceiroRadioButton, this.classificacaoLabel, this.classificacaoTextBox, this.nomeLabel, this.nomeTextBox,
				this.caracteristicaLabel, this.caracteristicaComboBox,
				this.terceiroPanel, this.prestadorPanel, this.retencaoIRPanel });

			// complementoTabPage
			this.cargoLabel = NovoLabel("Cargo:", 8, 12);
			this.cargoTextBox = new TextBox { Location = new Point(140, 12), Width = 250 };
			this.categoriaSEFIPLabel = NovoLabel("Categoria SEFIP:", 8, 40);
			this.categoriaSEFIPTextBox = new TextBox { Location = new Point(140, 40), Width = 60 };
			this.ocorrenciaLabel = NovoLabel("Ocorrência:", 8, 68);
			this.ocorrenciaTextBox = new TextBox { Location = new Point(140, 68), Width = 60 };
			this.rgLabel = NovoLabel("RG:", 8, 96);
			this.rgTextBox = new TextBox { Location = new Point(140, 96), Width = 150 };
			this.nascimentoLabel = NovoLabel("Data de nascimento:", 8, 124);
			this.nascimentoDateTextBox = new DateTextBox { Location = new Point(140, 124), Width = 90 };
			this.transportadorLabel = NovoLabel("Transportador:", 8, 152);
			this.transportadorTextBox = new TextBox { Location = new Point(140, 152), Width = 250 };
			this.complementoTabPage.Controls.AddRange(new Control[] { this.cargoLabel, this.cargoTextBox, this.categoriaSEFIPLabel, this.categoriaSEFIPTextBox,
				this.ocorrenciaLabel, this.ocorrenciaTextBox, this.rgLabel, this.rgTextBox, this.nascimentoLabel, this.nascimentoDateTextBox,
				this.transportadorLabel, this.transportadorTextBox });

			// camposExtraTabPage
			this.CamposExtra.Dock = DockStyle.Fill;
			this.camposExtraTabPage.Controls.Add(this.CamposExtra);

			// validadores
			this.novoCodigoValidator = NovoValidador(this.novoCodigoTextBox, "É necessário informar um código", this.novoCodigoValidator_CustomValidation);
			this.classificacaoFormatacaoValidator = NovoValidador(this.classificacaoTextBox, "Classificação inválida.", this.classificacaoFormatacaoValidator_CustomValidation);
			this.classificacaoValidator = NovoValidador(this.classificacaoTextBox, "Esta classificação já existe.", this.classificacaoValidator_CustomValidation);
			this.classificacaoFilhosValidator = NovoValidador(this.classificacaoTextBox, "Existem terceiros abaixo desta classificação", this.classificacaoFilhosValidator_CustomValidation);
			this.caracteristicaValidator = NovoValidador(this.caracteristicaComboBox, "É necessário informar a característica", this.caracteristicaValidator_CustomValidation);
			this.tipoInscricaoValidator = NovoValidador(this.tipoInscricaoComboBox, "É necessário informar o tipo de inscrição", this.tipoInscricaoValidator_CustomValidation);
			this.inscricaoCustomValidator = NovoValidador(this.inscricaoMascaraTextBox, "É necessário informar uma inscrição", this.inscricaoCustomValidator_CustomValidation);
			this.dataCEIValidator = NovoValidador(this.CEIDataTextBox, "É necessário informar a data do CEI", this.dataCEIValidator_CustomValidation);
			this.enderecoValidator = NovoValidador(this.tipoLogradouroComboBox, "É necessário informar o tipo de logradouro", this.enderecoValidator_CustomValidation);
			this.cargoFieldValidator = new RequiredFieldValidator { ControlToValidate = this.cargoTextBox, ErrorMessage = "É necessário informar o cargo" };
			this.categoriaSEFIPFieldValidator = new RequiredFieldValidator { ControlToValidate = this.categoriaSEFIPTextBox, ErrorMessage = "É necessário informar a categoria SEFIP" };
			this.ocorrenciaFieldValidator = new RequiredFieldValidator { ControlToValidate = this.ocorrenciaTextBox, ErrorMessage = "É necessário informar a ocorrência" };
			this.rgRequiredFieldValidator = new RequiredFieldValidator { ControlToValidate = this.rgTextBox, ErrorMessage = "É necessário informar o RG" };
			this.nascimentoRequiredFieldValidator = new RequiredFieldValidator { ControlToValidate = this.nascimentoDateTextBox, ErrorMessage = "É necessário informar a data de nascimento" };
			this.transportadorValidator = new RequiredFieldValidator { ControlToValidate = this.transportadorTextBox, ErrorMessage = "É necessário informar o transportador" };
			this.codigoFPASFieldValidator = new RequiredFieldValidator { ControlToValidate = this.fpasTextBox, ErrorMessage = "É necessário informar o código FPAS" };
			this.codigoPagamentoFieldValidator = new RequiredFieldValidator { ControlToValidate = this.pagamentoTextBox, ErrorMessage = "É necessário informar o código de pagamento" };

			// editor
			this.editor.SetCampo(this.novoCodigoTextBox, "Id");
			this.editor.SetCampo(this.classificacaoTextBox, "Classificacao");
			this.editor.SetCampo(this.nomeTextBox, "Nome");
			this.editor.SetCampo(this.tipoContribuinteComboBox, "TipoContribuinte");
			this.editor.SetCampo(this.tipoInscricaoComboBox, "TipoInscricao");
			this.editor.SetCampo(this.inscricaoMascaraTextBox, "NumeroInscricao");
			this.editor.SetCampo(this.CEIDataTextBox, "DataCEI");
			this.editor.SetCampo(this.tipoLogradouroComboBox, "TipoLogradouro");
			this.editor.SetCampo(this.enderecoTextBox, "Endereco");
			this.editor.SetCampo(this.contaTextBox, "IdConta");
			this.editor.SetCampo(this.agenteIntegracaoRadioButton, "AgenteIntegracao");
			this.editor.SetCampo(this.instituicaoEnsinoRadioButton, "InstituicaoEnsino");
			this.editor.SetCampo(this.contatoTextBox, "Contato");
			this.editor.SetCampo(this.emailContatoTextBox, "EmailContato");
			this.editor.SetCampo(this.fpasTextBox, "CodigoFPAS");
			this.editor.SetCampo(this.pagamentoTextBox, "CodigoPagamento");
			this.editor.SetCampo(this.retencaoIRTextBox, "RetencaoIR");
			this.editor.SetCampo(this.cargoTextBox, "Cargo");
			this.editor.SetCampo(this.categoriaSEFIPTextBox, "CategoriaSEFIP");
			this.editor.SetCampo(this.ocorrenciaTextBox, "Ocorrencia");
			this.editor.SetCampo(this.rgTextBox, "RG");
			this.editor.SetCampo(this.nascimentoDateTextBox, "DataNascimento");
			this.editor.SetCampo(this.transportadorTextBox, "Transportador");
			this.editor.Validadores.AddRange(new Validator[] { this.novoCodigoValidator, this.classificacaoFormatacaoValidator, this.classificacaoValidator,
				this.classificacaoFilhosValidator, this.caracteristicaValidator, this.tipoInscricaoValidator, this.inscricaoCustomValidator,
				this.dataCEIValidator, this.enderecoValidator, this.cargoFieldValidator, this.categoriaSEFIPFieldValidator,
				this.ocorrenciaFieldValidator, this.rgRequiredFieldValidator, this.nascimentoRequiredFieldValidator, this.transportadorValidator,
				this.codigoFPASFieldValidator, this.codigoPagamentoFieldValidator });
			this.editor.Incluindo += new EventHandler<RegistroEventArgs>(this.editor_Incluindo);
			this.editor.RegistroExibindo += new EventHandler<RegistroEventArgs>(this.editor_RegistroExibindo);
			this.editor.RegistrosGravados += new EventHandler<RegistroEventArgs>(this.editor_RegistrosGravados);

			// MainForm
			this.Text = "Cadastro de Terceiros";
			this.ClientSize = new Size(1000, 620);
			this.Menu = this.mainMenu;
			this.Controls.Add(this.direitaPanel);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.toolStrip);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private CustomValidator NovoValidador(Control controle, string mensagem, EventHandler<CustomValidationEventArgs> validacao)
		{
			var validador = new CustomValidator { ControlToValidate = controle, ErrorMessage = mensagem };
			validador.CustomValidation += validacao;
			this.components.Add(validador);
			return validador;
		}
	}
}
