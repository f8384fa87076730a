/*
 * Runs content searches and serves a keyword list that points users to pages and help articles.
 * The general search turns a text area name into a numeric id and then hands every paging value,
 * permission flag and that id to the data layer. The area-specific searches skip the id and return
 * a paged list of their own record type. The word list comes from JSON text embedded in the class,
 * which Newtonsoft.Json turns into an object on each request. The only state is the two read-only
 * values set by the constructor, so the methods can be called in any order and none needs another
 * first.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.ContentSearch;
using Newtonsoft.Json;

namespace RalsaZo.Business
{
  /// <summary>
  /// Business layer over ContentSearchDataAccess; every search call builds a new data-access object
  /// from the install attributes and logger passed to the constructor.
  /// </summary>
  public class ContentSearchBusiness
  {
    /// <summary>
    /// Set once by the constructor and never reassigned. Every ContentSearchDataAccess built below
    /// receives this same reference.
    /// </summary>
    private readonly InstallAttributes installAttributes;

    /// <summary>
    /// Shared in the same way as installAttributes: each data-access object gets this logger, and
    /// this class writes no log entries itself.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// Both arguments are stored as given with no checks, so whatever is passed reaches the data
    /// layer on the first search.
    /// </summary>
    public ContentSearchBusiness(InstallAttributes installAttributes, ILogger logger)
    {
      // Readonly fields can only be assigned here, so no later call can switch a live instance to
      // another install.
      this.installAttributes = installAttributes;
      this.logger = logger;
    }

    /// <summary>
    /// The contentSearch name selects which area to search; an unknown, empty or null name gives id
    /// 0. The permission flags only pass through here, so any filtering by them happens in the data
    /// layer.
    /// </summary>
    public ContentSearch Search(string searchTerm, int orderByColumn, int orderByDirection, int page, int pageSize,
      bool productPermission, bool servicePermission,
      bool saleOrderPermission, bool saleBudgetPermission, bool posPermission,
      bool purchaseOrderPermission, bool purchaseBudgetPermission,
      bool clientPermission, bool supplierPermission, bool employeePermission,
      bool receivablePermission, bool payablePermission,
      bool invoicePermission,
      string contentSearch)
    {
      // A switch on null matches no case and returns 0, so a null contentSearch never throws here.
      int scID = GetContentSearchId(contentSearch);

      // The object is a local, so it is dropped when the method returns and no data-access state
      // carries over from one search to the next.
      ContentSearchDataAccess cs = new ContentSearchDataAccess(this.installAttributes, this.logger);
      // The arguments keep the caller's order, followed by the resolved id as the last argument.
      // For example, contentSearch "Sale" arrives here as (int)ContentSearchEnum.Sale, while
      // "sale" arrives as 0.
      return cs.Search(searchTerm, orderByColumn, orderByDirection, page, pageSize,
        productPermission, servicePermission,
        saleOrderPermission, saleBudgetPermission, posPermission,
        purchaseOrderPermission, purchaseBudgetPermission,
        clientPermission, supplierPermission, employeePermission,
        receivablePermission, payablePermission,
        invoicePermission,
        scID);
    }

    /// <summary>
    /// The area-specific searches below skip the name lookup and pass only the permission flags for
    /// their own record types.
    /// </summary>
    public PagedList<CatalogRecord> SearchCatalog(string searchTerm, int orderByColumn, int orderByDirection,
      int page, int pageSize,
      bool productPermission, bool servicePermission)
    {
      // Built fresh for each call, the same as in Search.
      ContentSearchDataAccess cs = new ContentSearchDataAccess(this.installAttributes, this.logger);
      // Only the product and service flags travel with this call. The other flags taken by Search
      // do not exist for the catalog area.
      return cs.SearchCatalog(searchTerm, orderByColumn, orderByDirection, page, pageSize,
        productPermission, servicePermission);
    }

    /// <summary>
    /// Searches only sales and returns SaleRecord rows. It takes three flags: sale orders, sale
    /// budgets and point-of-sale entries.
    /// </summary>
    public PagedList<SaleRecord> SearchSale(string searchTerm, int orderByColumn, int orderByDirection, int page, int pageSize,
      bool saleOrderPermission, bool saleBudgetPermission, bool posPermission)
    {
      // A separate data-access object just for this call.
      ContentSearchDataAccess cs = new ContentSearchDataAccess(this.installAttributes, this.logger);
      // page and pageSize are not checked here, so zero or negative values reach the data layer
      // unchanged.
      return cs.SearchSale(searchTerm, orderByColumn, orderByDirection, page, pageSize,
        saleOrderPermission, saleBudgetPermission, posPermission);
    }

    /// <summary>
    /// Searches only purchases and returns PurchaseRecord rows. It takes two flags: purchase orders
    /// and purchase budgets.
    /// </summary>
    public PagedList<PurchaseRecord> SearchPurchase(string searchTerm, int orderByColumn, int orderByDirection, int page, int pageSize,
      bool purchaseOrderPermission, bool purchaseBudgetPermission)
    {
      // A separate data-access object just for this call.
      ContentSearchDataAccess cs = new ContentSearchDataAccess(this.installAttributes, this.logger);
      // The search term and ordering values pass through unchanged. What orderByColumn and
      // orderByDirection mean as numbers is decided in the data layer.
      return cs.SearchPurchase(searchTerm, orderByColumn, orderByDirection, page, pageSize,
        purchaseOrderPermission, purchaseBudgetPermission);
    }

    /// <summary>
    /// Searches only contacts and returns ContactRecord rows. It has a flag for each kind of
    /// person: clients, suppliers and employees.
    /// </summary>
    public PagedList<ContactRecord> SearchContact(string searchTerm, int orderByColumn, int orderByDirection, int page, int pageSize,
      bool clientPermission, bool supplierPermission, bool employeePermission)
    {
      // A separate data-access object just for this call.
      ContentSearchDataAccess cs = new ContentSearchDataAccess(this.installAttributes, this.logger);
      // Because each flag is passed on its own, a caller can allow, for example, clients but not
      // suppliers in the same search.
      return cs.SearchContact(searchTerm, orderByColumn, orderByDirection, page, pageSize,
        clientPermission, supplierPermission, employeePermission);
    }

    /// <summary>
    /// Searches only financial entries and returns FinancialRecord rows. It takes two flags:
    /// receivables and payables.
    /// </summary>
    public PagedList<FinancialRecord> SearchFinancial(string searchTerm, int orderByColumn, int orderByDirection, int page, int pageSize,
      bool receivablePermission, bool payablePermission)
    {
      // A separate data-access object just for this call.
      ContentSearchDataAccess cs = new ContentSearchDataAccess(this.installAttributes, this.logger);
      // Paging and ordering values pass through unchanged, as in the other area searches.
      return cs.SearchFinancial(searchTerm, orderByColumn, orderByDirection, page, pageSize,
        receivablePermission, payablePermission);
    }

    /// <summary>
    /// Searches only invoices and returns InvoiceRecord rows. It takes a single invoice flag.
    /// </summary>
    public PagedList<InvoiceRecord> SearchInvoice(string searchTerm, int orderByColumn, int orderByDirection, int page, int pageSize,
      bool invoicePermission)
    {
      // A separate data-access object just for this call.
      ContentSearchDataAccess cs = new ContentSearchDataAccess(this.installAttributes, this.logger);
      // This is the only area search with exactly one permission flag.
      return cs.SearchInvoice(searchTerm, orderByColumn, orderByDirection, page, pageSize,
        invoicePermission);
    }

    /// <summary>
    /// The word list is fixed text inside this class, so changing keywords, pages or help links
    /// means editing wordListJson. It is parsed again on every call.
    /// </summary>
    public WordListConfiguration GetWordList()
    {
        // wordListJson always returns the same literal, so every call parses the same text.
        var words = this.wordListJson();
        // If the text stops being valid JSON, this throws. Keys that don't match
        // WordListConfiguration are dropped without error.
        WordListConfiguration wordList = JsonConvert.DeserializeObject<WordListConfiguration>(words);
        // Each call deserializes again, so every caller gets its own new object. Changing it does
        // not affect the list that later callers receive.
        return wordList;
    }

    /// <summary>
    /// Each entry has Word, a comma-separated list of keywords that includes common misspellings on
    /// purpose; PageName and Url, the page to open; and FaqText and FaqUrl, the help article.
    /// Inside this verbatim string a doubled quote stands for one quote character. An entry with an
    /// empty Url has no page, and its PageName holds a message for the user instead.
    /// </summary>
    private string wordListJson() {
      // The text is one object with a single WordList array. Its property names must match
      // WordListConfiguration members for the values to load. Several entries share the same Url,
      // for example item/new and print_label, so different keywords can lead to the same page. The
      // long segments after search/ in some Url values must be copied exactly when edited. Because
      // this is a verbatim string, quotes inside new entries must be doubled. The stray whitespace
      // in one entry does not matter to JSON.
      string response = @"{
    ""WordList"": [
        {
            ""Word"": ""Cadastro, Casdatro, Cadsatro, Gondola, Cadastre, Produto, RENOMEAR"",
            ""PageName"": ""Catálogo de produto"",
            ""Url"": ""item"",
            ""FaqText"": ""Como adicionar item"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/203708385-CADASTRO-DE-PRODUTOS""
        },
        {
            ""Word"": ""Combo, Kit, Comb, KIT REL, KIT RELAÇÃO, KIT R"",
            ""PageName"": ""Cadastro de combo"",
            ""Url"": ""combo"",
            ""FaqText"": ""Monte seu combo"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360033030791-MONTE-UM-COMBO-NO-RALSAZO""
        },
        {
            ""Word"": ""Tag"",
            ""PageName"": ""Adicionar novo item"",
            ""Url"": ""item/new"",
            ""FaqText"": ""O que é uma tag"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360055663291-CADASTRO-DE-TAGS-PARA-QUE-SERVE-E-COMO-FAZER""
        },
        {
            ""Word"": ""Codigo"",
            ""PageName"": ""Adicionar novo item"",
            ""Url"": ""item/new"",
            ""FaqText"": ""Utilize leitor de código de barras"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/202941149-Utilize-o-Leitor-de-C%C3%B3digo-de-Barras""
        },
        {
            ""Word"": ""inativo, DESATIVADO, EXCLUIR"",
            ""PageName"": ""Busca de itens inativos"",
            ""Url"": ""stock_query/search/JTdCJTIyUGFnZSUyMjoxLCUyMkl0ZW1BY3RpdmUlMjI6MCU3RA=="",
            ""FaqText"": ""Como inativar item"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/202977269-ATIVE-OU-INATIVE-UM-PRODUTO-OU-SERVI%C3%87O-NO-SISTEMA""            
        },
        {
            ""Word"": ""Combinada, combinado"",
            ""PageName"": ""Adicionar novo item"",
            ""Url"": ""item/new"",
            ""FaqText"": ""Combinação de venda"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360040393871-COMBINA%C3%87%C3%83O-DE-VENDA""
        },
        {
            ""Word"": ""Fracionado, Fracionad"",
            ""PageName"": ""Adicionar novo item"",
            ""Url"": ""item/new"",
            ""FaqText"": ""Venda fracionada"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360000803186-VENDA-COM-BALAN%C3%87A-E-VENDA-FRACIONADA""
        },
        {
            ""Word"": ""Marca"",
            ""PageName"": ""Cadastrar marca"",
            ""Url"": ""brand"",
            ""FaqText"": ""Adicione uma marca"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360000074583-ADICIONE-UMA-NOVA-MARCA""
        },
        {
            ""Word"": ""Categoria"",
            ""PageName"": ""Cadastrar categoria"",
            ""Url"": ""category"",
            ""FaqText"": ""Adicione categoria aos produtos"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360032518552-ADICIONE-UMA-NOVA-CATEGORIA-AO-SEU-CAT%C3%81LOGO-DE-PRODUTOS""
        },
        {
            ""Word"": ""Loja virtual"",
            ""PageName"": ""Configuração da loja virtual"",
            ""Url"": ""configuration/ecommerce/layout"",
            ""FaqText"": ""Configure loja virtual"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/203582175-CONFIGURE-SUA-LOJA-VIRTUAL""
        },
        {
            ""Word"": ""SUPORTE, CENTRAL, Telefone, SAQ"",
            ""PageName"": ""Suporte Premuim"",
            ""Url"": ""upstore/suportepremium"",
            ""FaqText"": ""Abrir chamado"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/requests/new?preview%5Btheme_id%5D=200457275&preview_as_role=end_user&use_theme_settings=false""
        },
        {
            ""Word"": ""DELIVERY, ENTREGA"",
            ""PageName"": ""Configuração de delivery"",
            ""Url"": ""configuration/pos/bartab"",
            ""FaqText"": ""Ative o delivery"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/115005936183-ATIVE-A-OP%C3%87%C3%83O-DE-DELIVERY-NO-RALSAZO""
        },
        {
            ""Word"": ""AGENDA"",
            ""PageName"": ""Infelizmente não possuímos está ferramenta, porém deixaremos registrada como sugestão de melhoria. Obrigado!"",
            ""Url"": """",
            ""FaqText"": ""Suporte"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br""
        },
        {
            ""Word"": ""Mão de obra, serviço, servi, servico"",
            ""PageName"": ""Cadastro de serviço"",
            ""Url"": ""service"",
            ""FaqText"": ""Como cadastrar serviço"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/202977359-CADASTRO-DE-SERVI%C3%87OS""
        },
        {
            ""Word"": ""APAGAR"",
            ""PageName"": ""Contas a pagar"",
            ""Url"": ""payable/search"",
            ""FaqText"": ""Adicione uma conta a pagar"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/203607345-Adicione-uma-Conta-a-Pagar""
        },
        {
            ""Word"": ""IFOOD"",
            ""PageName"": ""Integração com Ifood"",
            ""Url"": ""upstore/delivery_mais"",
            ""FaqText"": ""Como integrar ao Ifood"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360050531812-DELIVERY-INTEGRA%C3%87%C3%83O-COM-IFOOD""
        },
        {
            ""Word"": ""IMPRESSÃO"",
            ""PageName"": ""Impressão de etiquetas"",
            ""Url"": ""print_label"",
            ""FaqText"": ""Configure locais de impressão"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360000334266-CONFIGURE-DIFERENTES-LOCAIS-DE-IMPRESS%C3%83O""
        },
        {
            ""Word"": ""CONSUMIDOR FINAL, CONSUMIDOR, cliente, clientes"",
            ""PageName"": ""Cadastro de clientes"",
            ""Url"": ""client"",
            ""FaqText"": ""Cadastre cliente"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/202926939-CADASTRE-UM-CLIENTE""
        },
        {
            ""Word"": ""VALE"",
            ""PageName"": ""Tipos de pagamentos"",
            ""Url"": ""payment_type"",
            ""FaqText"": ""Gerar cupom de troca"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360042617271-COMO-GERAR-UM-CUPOM-DE-TROCA""
        },
        {
            ""Word"": ""RECARGA"",
            ""PageName"": ""Integração com TEF"",
            ""Url"": ""upstore/softwareexpress"",
            ""FaqText"": ""Suporte"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br""
        },
        {
            ""Word"": ""CUPOM"",
            ""PageName"": ""Cupons de venda"",
            ""Url"": ""coupon"",
            ""FaqText"": ""Gerar cupom de troca"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360042617271-COMO-GERAR-UM-CUPOM-DE-TROCA""
        },
        {
            ""Word"": ""UNID, UNI, UNIDADE"",
            ""PageName"": ""Unidade de medidas"",
            ""Url"": ""item_unit"",
            ""FaqText"": ""Configure unidade de medida"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360000076186-CONFIGURE-A-UNIDADE-DE-MEDIDA-DE-UM-PRODUTO""
        },
        {
            ""Word"": ""ETI, ETIQ, ETIQUETA"",
            ""PageName"": ""Impressão de etiquetas"",
            ""Url"": ""print_label"",
            ""FaqText"": ""Imprima etiquetas"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/115000766483--IMPRIMA-SUAS-ETIQUETAS""
        },
        {
            ""Word"": ""Orca, orçamento, orçamentos"",
            ""PageName"": ""Orçamento de venda"",
            ""Url"": ""sale_budget"",
            ""FaqText"": ""Gere um orçamento de venda"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/202912159-CRIE-UM-OR%C3%87AMENTO-DE-VENDA""
        },
        {
            ""Word"": ""Consignação, consiganação, conseguinação, consiguinação, consig, conseguinado, consignado, consiguinado"",
            ""PageName"": ""Pedido de venda consignado"",
            ""Url"": ""sale_order/search/JTdCJTIyU2FsZVR5cGUlMjI6ZmFsc2UlN0Q="",
            ""FaqText"": ""Venda consignada"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360051792212-VENDA-CONSIGNADA""
        },
        {
            ""Word"": ""Comissão, comição, comis"",
            ""PageName"": ""Comissão"",
            ""Url"": ""seller_commission"",
            ""FaqText"": ""Cadastre comissão"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360040408151-COMISS%C3%83O-DE-VENDA""
        },
        {
            ""Word"": ""Tabela de preço, lista de preço, preço"",
            ""PageName"": ""Lista de preço por cliente"",
            ""Url"": ""client_type"",
            ""FaqText"": ""Configure lista de preço"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360027570931-CONFIGURE-UMA-LISTA-DE-PRE%C3%87O-POR-TIPO-DE-CLIENTE""
        },
        {
            ""Word"": ""Fornecedores, fornece, fornecedor"",
            ""PageName"": ""Fornecedor"",
            ""Url"": ""supplier"",
            ""FaqText"": ""Cadastre um fornecedor"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/202971309-CADASTRE-UM-FORNECEDOR-NO-SISTEMA""
        },
        {
            ""Word"": ""Caixa, fluxo, fluxo de caixa, financeiro, finanças"",
            ""PageName"": ""Fluxo de caixa"",
            ""Url"": ""cash_flow"",
            ""FaqText"": ""Adicione uma conta gerencial so fluxo de caixa"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360032676292-CRIE-UMA-CONTA-GERENCIAL""
        },
        {
            ""Word"": ""Conciliação bancária, conciliação, banco, extrato, OFX, CNAB"",
            ""PageName"": ""Conciliação bancária"",
            ""Url"": ""ofx"",
            ""FaqText"": ""Como importar extrato bancário"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/360046616392-COMO-IMPORTAR-UM-ARQUIVO-OFX-OU-CNAB""
        },
        {
            ""Word"": ""DRE, Demostrativo, Resultado do exercício, resultado, Margem"",
            ""PageName"": ""DRE simplificado"",
            ""Url"": ""report_financial_dre"",
            ""FaqText"": ""Entenda o DRE"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/204739249-DRE-Gloss%C3%A1rio""
        },
        {
            ""Word"": ""Recebimentos, receber, a receber, recebido"",
            ""PageName"": ""Recebimentos"",
            ""Url"": ""receivable"",
            ""FaqText"": ""Acicione uma conta a receber"",
            ""FaqUrl"": ""https://suporte.helpdesk.example/hc/pt-br/articles/202869149-ADICIONE-UMA-CONTA-A-RECEBER""
        }
    ]
}";
      // A C# string literal is interned, so returning it copies nothing. The cost of each
      // GetWordList call lies in the parsing.
      return response;
    }

    /// <summary>
    /// The matching is exact and case-sensitive, so "catalog" returns 0. The names here differ from
    /// the enum: "Bills" gives FinancialRecord and "Person" gives Contact.
    /// </summary>
    private int GetContentSearchId(string contentSearch) {
        // A C# switch on a string compares ordinally, character by character, with no trimming. A
        // value such as " Sale" with a leading space falls through to the default.
        switch(contentSearch) {
            case "Catalog":
                // Each case returns the enum member cast to int. The actual numbers come from the
                // enum definition, not from this method.
                return (int)Models.Common.Enums.ContentSearchEnum.Catalog;
            // Matches only this exact spelling and case.
            case "Sale":
                return (int)Models.Common.Enums.ContentSearchEnum.Sale;
            case "Purchase":
                return (int)Models.Common.Enums.ContentSearchEnum.Purchase;
            // The text key and the enum member have the same name here, so renaming either one
            // means updating this case to match.
            case "Bills":
                return (int)Models.Common.Enums.ContentSearchEnum.Bills;
            // The same rule applies to the Person key and its enum member.
            case "Person":
                return (int)Models.Common.Enums.ContentSearchEnum.Person;
            // Invoice is the last named area. A new area needs its own case here, or its name will
            // resolve to 0.
            case "Invoice":
                return (int)Models.Common.Enums.ContentSearchEnum.Invoice;
            default:
                // The default is the only path that returns 0. Search passes that 0 on unchanged,
                // so what an unmatched name produces depends on how the data layer handles id 0.
                return 0;
        }
    }

  }
}
