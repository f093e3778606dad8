using System.Net.Http.Json;
using TalveNor.Shared;
using TalveNor.Shared.Models;

namespace TalveNor.Client.Cliente
{
    /// <summary>
    /// Calls of the server's API for tokens and for the lockers of a company. Each bool says
    /// whether the server did what was asked.
    /// </summary>
    public class Config
    {
        private readonly HttpClient http;

        public Config(HttpClient http)
        {
            this.http = http;
        }

        public Task<List<Token>?> GetListaDeLockersToken() => http.GetFromJsonAsync<List<Token>>("api/token");

        public async Task<bool> DeleteToken(Token token) =>
            (await http.DeleteAsync($"api/token/{token.Id}")).IsSuccessStatusCode;

        /// <summary>False when the server holds no such locker, or no such box in it.</summary>
        public async Task<bool> AddToken(Token token) =>
            (await http.PostAsJsonAsync("api/token", token)).IsSuccessStatusCode;

        public Task<EmpresaOld?> GetEmpresaPorId(int id) => http.GetFromJsonAsync<EmpresaOld>($"api/empresa/{id}");

        public Task<List<string>?> GetLockersDeEmpresaPorId(int id) => http.GetFromJsonAsync<List<string>>($"api/empresa/{id}/lockers");

        public Task<List<string>?> GetLockersSinAsignar() => http.GetFromJsonAsync<List<string>>("api/locker/sinasignar");

        public async Task<bool> DeleteLockerConIdEmpresa(string nroSerieLocker, int idEmpresa) =>
            (await http.DeleteAsync(LockerDeEmpresa(nroSerieLocker, idEmpresa))).IsSuccessStatusCode;

        public async Task<bool> AddLockerAId(string nroSerieLocker, int idEmpresa) =>
            (await http.PostAsync(LockerDeEmpresa(nroSerieLocker, idEmpresa), null)).IsSuccessStatusCode;

        private static string LockerDeEmpresa(string nroSerieLocker, int idEmpresa) =>
            $"api/empresa/{idEmpresa}/lockers/{Uri.EscapeDataString(nroSerieLocker)}";
    }
}
