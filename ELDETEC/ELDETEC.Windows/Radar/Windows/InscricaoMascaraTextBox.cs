/*
 * Shows an inscription number with the mask of its type, while Text gives only the digits. It also
 * checks the number's check digits by the rules of that type. Changing TipoInscricao swaps the
 * mask and keeps the digits already typed.
 */
using System.Linq;
using System.Windows.Forms;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Windows
{
    /// <summary>
    /// O número de uma inscrição com a máscara do seu tipo (CNPJ, CPF, CEI); Text são só os dígitos.
    /// </summary>
    public class InscricaoMascaraTextBox : MaskedTextBox
    {
        private TipoInscricao tipoInscricao;

        /// <summary>
        /// Só os dígitos, com máscara (o TextMaskFormat não vale para Text sob Mono).
        /// </summary>
        public override string Text
        {
            // With a mask, the mask characters are dropped: "123.456.789-01" reads as
            // "12345678901".
            get { return Mask.Length == 0 ? base.Text : new string(base.Text.Where(char.IsDigit).ToArray()); }
            set { base.Text = value; }
        }

        public TipoInscricao TipoInscricao
        {
            get { return tipoInscricao; }
            set
            {
                tipoInscricao = value;
                // The digits are taken before the mask changes and written back after, so
                // switching, say, from CPF to no type keeps the number.
                string digitos = Text;
                switch (value)
                {
                    case TipoInscricao.Cnpj: Mask = "00.000.000/0000-00"; break;
                    case TipoInscricao.Cpf: Mask = "000.000.000-00"; break;
                    case TipoInscricao.Cei: Mask = "00.000.00000/00"; break;
                    default: Mask = ""; break;
                }
                Text = digitos;
            }
        }

        /// <summary>
        /// Os dígitos verificadores conferem com o tipo da inscrição (Nenhum: falso).
        /// </summary>
        public bool DigitoValido()
        {
            int[] d = Text.Where(char.IsDigit).Select(c => c - '0').ToArray();
            switch (tipoInscricao)
            {
                case TipoInscricao.Cnpj:
                    // Each check digit is Modulo11 of the digits before it, with these weights;
                    // the 13th check digit covers the 12th too.
                    return d.Length == 14 && Modulo11(d, 12, new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }) == d[12]
                        && Modulo11(d, 13, new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }) == d[13];
                case TipoInscricao.Cpf:
                    return d.Length == 11 && Modulo11(d, 9, new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 }) == d[9]
                        && Modulo11(d, 10, new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 }) == d[10];
                case TipoInscricao.Cei:
                    if (d.Length != 11)
                        return false;
                    int soma = Soma(d, 10, new[] { 7, 4, 1, 8, 5, 2, 1, 6, 3, 7 });
                    // The sum's units and tens digits are added, and the check digit is their
                    // complement to 10. For example, a sum of 137 gives 7 + 3 = 10, so (10 - 0) %
                    // 10 = 0.
                    return (10 - (soma % 10 + soma / 10 % 10) % 10) % 10 == d[10];
                default:
                    return false;
            }
        }

        private static int Soma(int[] digitos, int quantos, int[] pesos)
        {
            int soma = 0;
            for (int i = 0; i < quantos; i++)
                soma += digitos[i] * pesos[i];
            return soma;
        }

        private static int Modulo11(int[] digitos, int quantos, int[] pesos)
        {
            int resto = Soma(digitos, quantos, pesos) % 11;
            // A remainder of 0 or 1 gives 0, any other gives 11 - remainder. For example, a sum of
            // 105 has remainder 6 and gives 5.
            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
