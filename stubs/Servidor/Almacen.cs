// Part of the stand-in for the locker server: its in-memory store, loaded from a JSON file.
using System.Text.Json;
using TalveNor.Shared.Models;

namespace TalveNor.Servidor
{
    public class Almacen
    {
        public List<Empresa> Empresas { get; set; } = new();
        public List<BoxSize> Tamaños { get; set; } = new();
        public List<Locker> Lockers { get; set; } = new();
        public List<Token> Tokens { get; set; } = new();

        /// <summary>
        /// Reads the file and joins each locker to its company, each box to its size and each
        /// token to its locker and box, as the client reads them.
        /// </summary>
        public static Almacen Cargar(string archivo)
        {
            var almacen = JsonSerializer.Deserialize<Almacen>(File.ReadAllText(archivo), JsonSerializerOptions.Web)!;
            foreach (var locker in almacen.Lockers)
            {
                locker.EmpresaNavigation = almacen.Empresas.Find(e => e.Id == locker.Empresa);
                foreach (var box in locker.Boxes)
                {
                    box.IdSizeNavigation = almacen.Tamaños.Find(t => t.Id == box.IdSize);
                }
            }
            foreach (var token in almacen.Tokens)
            {
                token.IdLockerNavigation = almacen.Lockers.Find(l => l.Id == token.IdLocker);
                token.IdBoxNavigation = token.IdLockerNavigation?.Boxes.Find(b => b.Id == token.IdBox);
            }
            return almacen;
        }

        /// <summary>The serials of the lockers of a company, or of the free ones when it is null.</summary>
        public List<string> Series(int? idEmpresa) =>
            Lockers.Where(l => l.Empresa == idEmpresa).Select(l => l.NroSerieLocker).ToList();

        public bool EliminarLocker(int id)
        {
            Tokens.RemoveAll(t => t.IdLocker == id);
            return Lockers.RemoveAll(l => l.Id == id) > 0;
        }

        /// <summary>Assigns a free locker to an existing company.</summary>
        public bool Asignar(string serie, int idEmpresa)
        {
            var locker = Lockers.Find(l => l.NroSerieLocker == serie && l.Empresa == null);
            var empresa = Empresas.Find(e => e.Id == idEmpresa);
            if (locker == null || empresa == null)
            {
                return false;
            }
            locker.Empresa = empresa.Id;
            locker.EmpresaNavigation = empresa;
            return true;
        }

        /// <summary>Stores a token for a box of a locker that the store holds.</summary>
        public bool AgregarToken(Token token)
        {
            var locker = Lockers.Find(l => l.Id == token.IdLocker);
            var box = locker?.Boxes.Find(b => b.Id == token.IdBox);
            if (box == null)
            {
                return false;
            }
            token.Id = Tokens.Select(t => t.Id).DefaultIfEmpty().Max() + 1;
            token.IdLockerNavigation = locker;
            token.IdBoxNavigation = box;
            Tokens.Add(token);
            return true;
        }

        public bool Desasignar(string serie, int idEmpresa)
        {
            var locker = Lockers.Find(l => l.NroSerieLocker == serie && l.Empresa == idEmpresa);
            if (locker == null)
            {
                return false;
            }
            locker.Empresa = null;
            locker.EmpresaNavigation = null;
            return true;
        }
    }
}
