/*
 * These are the shapes that client and server exchange as JSON. A locker holds its boxes and may
 * point at a company, and a token names a locker and one of that locker's boxes by id, while the
 * Navigation properties carry the joined objects.
 */
namespace TalveNor.Shared.Models
{
    public class Empresa
    {
        public int Id { get; set; }
        public string Nombre { get; set; } = "";
    }

    public class BoxSize
    {
        public int Id { get; set; }
        public string Nombre { get; set; } = "";
    }

    public class Box
    {
        public int Id { get; set; }
        public int IdFisico { get; set; }
        public int IdSize { get; set; }
        public BoxSize? IdSizeNavigation { get; set; }
        public bool? Puerta { get; set; }
        public bool? Ocupacion { get; set; }
    }

    public class Locker
    {
        public int Id { get; set; }
        public string NroSerieLocker { get; set; } = "";
        public string Status { get; set; } = "";
        /// <summary>
        /// Company id. Null marks a free locker, which is what Almacen's Series(null) lists and
        /// what Asignar requires.
        /// </summary>
        public int? Empresa { get; set; }
        public Empresa? EmpresaNavigation { get; set; }
        public List<Box> Boxes { get; set; } = new();
    }

    public class Token
    {
        public int Id { get; set; }
        public string Token1 { get; set; } = "";
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        /// <summary>
        /// Either "Por fecha", which uses FechaInicio and FechaFin, or "Por cantidad", which uses
        /// Contador. AddToken nulls the other mode's fields before posting.
        /// </summary>
        public string Modo { get; set; } = "";
        public int? Contador { get; set; }
        public int IdLocker { get; set; }
        public int IdBox { get; set; }
        public Locker? IdLockerNavigation { get; set; }
        public Box? IdBoxNavigation { get; set; }
    }
}

namespace TalveNor.Shared
{
    public class EmpresaOld
    {
        public string Nombre { get; set; } = "";
    }
}
