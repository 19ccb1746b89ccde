namespace ELDETEC.Radar.Folha.Objetos.Helpers
{
    public static class ClassificacaoHelper
    {
        /// <summary>
        /// Escreve cada nível numérico da classificação com os dígitos do mesmo nível da máscara
        /// ("9.99.999": "1.2.3" vira "1.02.003"); níveis não numéricos ou além da máscara ficam como estão.
        /// </summary>
        public static void TrocaClassificacao(string mascara, ref string classificacao)
        {
            if (string.IsNullOrEmpty(mascara) || classificacao == null)
                return;

            string[] niveisMascara = mascara.Split('.');
            string[] niveis = classificacao.Split('.');
            for (int i = 0; i < niveis.Length && i < niveisMascara.Length; i++)
            {
                ushort nivel;
                if (ushort.TryParse(niveis[i], out nivel))
                    niveis[i] = nivel.ToString().PadLeft(niveisMascara[i].Length, '0');
            }
            classificacao = string.Join(".", niveis);
        }
    }
}
