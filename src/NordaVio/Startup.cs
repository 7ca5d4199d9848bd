/*
 * Sets up the web application's services and request pipeline. ConfigureServices registers a new
 * SQL connection per resolve, MVC with Newtonsoft JSON, and Swagger with a bearer scheme. It also
 * adds JWT bearer authentication keyed from the jwtSecenekleri configuration section, the Ayarlar
 * options, and every concrete IServis class found by reflection. Configure then orders the
 * middleware so that authentication runs before MVC handles requests.
 */
using NordaVio.DTO;
using NordaVio.Servis;
using FastReport.Web;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NordaVio
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // Bu metot, çalışma zamanı tarafından çağırılıyor. Servisleri bu metodun içine ekleyebilirsiniz.
        public void ConfigureServices(IServiceCollection services)
        {
            // Transient, so every resolve creates a new SqlConnection from the ConnDB string.
            services.AddTransient<IDbConnection>((provider) => new SqlConnection(Configuration.GetConnectionString("ConnDB")));
            // UseMvc in Configure needs endpoint routing turned off; AddNewtonsoftJson makes
            // Json.NET the serializer for request and response bodies.
            services.AddMvc(o => o.EnableEndpointRouting = false).SetCompatibilityVersion(CompatibilityVersion.Version_2_2).AddNewtonsoftJson();
            services.AddHttpContextAccessor();
            services.AddSwaggerGen(c => {
                // The document name v1 must match the swagger.json path given to the Swagger UI in
                // Configure.
                c.SwaggerDoc("v1", new Microsoft.OpenApi.OpenApiInfo { Version = "v1", Title = "Melsania Mobil Satış" });
                // The ApiKey-type scheme makes the UI send whatever text is entered, token
                // included, in the Authorization header; the requirement below applies it to every
                // operation.
                c.AddSecurityDefinition("Bearer", new Microsoft.OpenApi.OpenApiSecurityScheme { Description = "JWT giriş", Name = "Authorization", In = Microsoft.OpenApi.ParameterLocation.Header, Type = Microsoft.OpenApi.SecuritySchemeType.ApiKey });
                c.AddSecurityRequirement(d => new Microsoft.OpenApi.OpenApiSecurityRequirement { { new Microsoft.OpenApi.OpenApiSecuritySchemeReference("Bearer", d), new List<string>() } });
            });
            

            // The options are bound before AddJwtBearer because the signing key is built from
            // their Secret; the same instance is then registered as a singleton.
            var jwtSecenekleri = new JwtSecenekleri();
            Configuration.Bind("jwtSecenekleri", jwtSecenekleri);

            services.AddSingleton(jwtSecenekleri);

            services.Configure<Ayarlar>(Configuration.GetSection("Ayarlar"));
            services.AddAuthentication(auth =>
            {

            })
           .AddJwtBearer(jwt =>
           {
               jwt.SaveToken = true;
               // Only the signature and the lifetime are checked; issuer and audience are ignored,
               // and because RequireExpirationTime is false a token without an expiry still
               // passes. The key is the ASCII bytes of the Secret.
               jwt.TokenValidationParameters = new TokenValidationParameters()
               {
                   ValidateIssuerSigningKey = true,
                   IssuerSigningKey = new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(Encoding.ASCII.GetBytes(jwtSecenekleri.Secret)),
                   ValidateIssuer = false,
                   ValidateAudience = false,
                   RequireExpirationTime = false,
                   ValidateLifetime = true,

               };

           });

            // Melsania Servisleri servislere ekleniyor.
            MelsaniaServisleriniEkle(services);

            services.AddHttpContextAccessor();
        }

        // Bu metot, çalışma zamanı tarafından çağırılıyor. HTTP istek ardışık düzenini yapılandırabilirsiniz.
        public void Configure(IApplicationBuilder app, IHostingEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // Authentication comes before UseMvc so the user is already set when controllers and
            // their Authorize checks run.
            app.UseAuthentication();
            app.UseHttpsRedirection();
            app.UseStaticFiles();

            app.UseMvc();
            app.UseFastReport();
            app.UseSwagger();
            app.UseSwaggerUI(c => {
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "Melsania Mobil Satış V1");
            });
        }

        private void MelsaniaServisleriniEkle(IServiceCollection services)
        {
            // Scans the types of the assemblies already loaded into the current domain and keeps
            // the concrete classes that implement IServis.
            var servisTipleri = AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes())
                                    .Where(p => typeof(IServis).IsAssignableFrom(p) && !p.IsInterface && !p.IsAbstract);

            foreach (Type type in servisTipleri)
            {
                // Takes the first interface other than IServis itself that extends IServis; for
                // example, a class implementing IFoo, where IFoo extends IServis, yields IFoo.
                Type baseInterface = type.GetInterfaces().FirstOrDefault(i => typeof(IServis) != i
                    && typeof(IServis).IsAssignableFrom(i));
                // The interface is registered only when exactly one scanned class implements it.
                // When none is found, or two classes share it, the class is registered under its
                // own type. Either way the lifetime is scoped, so there is one instance per
                // request.
                if (baseInterface != null && servisTipleri.Count(m => baseInterface.IsAssignableFrom(m)) == 1)
                {
                    services.AddScoped(baseInterface, type);
                }
                else
                {
                    services.AddScoped(type);
                }
            }
        }
    }
}
