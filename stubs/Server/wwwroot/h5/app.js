// Stands in for the app's backend: the H5 pages, one hash router over H5DATA (from /h5/data.js).
// The app calls currentPage(), jsChangeAppTheme('dark'|'light') and jsGetQueryParam(); a page calls the
// app through invokeCSharpAction(data) (HybridWebView.InvokeAction): "login", "publicationNo=..&fileID=..",
// "contentID=..&language=..", "machineModel=..&serialNumber=.." or a video URL.

var pages = {
    'main/home': ['home', home],
    'serviceletter/filter': ['filter', letterFilter],
    'serviceletter/letterdetail': ['letterDetail', letterDetail],
    'serviceletter/letterpdf': ['letterPDF', letterPdf],
    'main/servicemanual': ['list', manualList],
    'servicemanual/servicemanualdetail': ['info', manualInfo],
    'machine/ebook/filter': ['filter', ebookFilter],
    'machine/ebook/list': ['list', ebookList],
    'machine/ebook/info': ['info', ebookInfo],
    'parts/ebook/filter': ['filter', partsFilter],
    'parts/material/list': ['list', partsList],
    'period/parts/list': ['list', periodList],
    'period/parts/info': ['info', periodInfo],
    'charts': ['charts', charts]
};

function route() {
    var hash = (location.hash || '').replace(/^#/, '');
    var q = hash.indexOf('?');
    var path = (q < 0 ? hash : hash.substring(0, q)).replace(/\/+/g, '/').replace(/^\/|\/$/g, '').toLowerCase();
    var params = {};
    if (q >= 0) {
        var pairs = hash.substring(q + 1).split('&');
        for (var i = 0; i < pairs.length; i++) {
            var kv = pairs[i].split('=');
            if (kv[0]) {
                params[decodeURIComponent(kv[0])] = decodeURIComponent((kv[1] || '').replace(/\+/g, ' '));
            }
        }
    }
    return { path: path || 'main/home', params: params };
}

function app(data) {
    if (typeof invokeCSharpAction === 'function') {
        invokeCSharpAction(data);
    }
}

function currentPage() {
    if (!H5DATA) {
        return 'login';
    }
    var page = pages[route().path];
    return page ? page[0] : '';
}

function jsChangeAppTheme(mode) {
    document.body.className = mode === 'dark' ? 'dark' : 'light';
}

function jsGetQueryParam() {
    var params = route().params, result = {};
    for (var k in params) {
        if (k !== 't' && k !== 'theme') {
            result[k] = params[k];
        }
    }
    // The object itself: the app gets it as JSON from evaluateJavascript (a JSON string would come back escaped).
    return result;
}

function go(hash) {
    location.hash = hash;
    render();
    return false;
}

function T(cn, en) {
    return H5DATA && H5DATA.english ? en : cn;
}

function esc(s) {
    return String(s === null || s === undefined ? '' : s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/"/g, '&quot;').replace(/'/g, '&#39;');
}

function q(obj) {
    var parts = [];
    for (var k in obj) {
        parts.push(encodeURIComponent(k) + '=' + encodeURIComponent(obj[k] || ''));
    }
    return parts.join('&');
}

// A link to another route; call, when given, goes to the app first. Clicks are handled in onClick.
function link(hash, text, call) {
    return '<a href="#' + esc(hash) + '" data-go="' + esc(hash) + '"' + (call ? ' data-call="' + esc(call) + '"' : '') + '>' + esc(text) + '</a>';
}

function button(id, text) {
    return '<button id="' + id + '" data-search="' + id + '">' + esc(text) + '</button>';
}

// The search buttons: each builds the route to show from the page's inputs.
var searches = {
    letters: function () { return '/ServiceLetter/filter?' + q({ text: value('text'), from: value('from'), to: value('to') }); },
    manuals: function () { var p = route().params; return '/main/ServiceManual?' + q({ SelectMachine: p.SelectMachine, SelectSerialnumber: p.SelectSerialnumber, text: value('text') }); },
    ebooks: function () { return '/machine/ebook/list?' + q({ machineModel: value('model'), serialNumber: value('serial') }); }
};

function onClick(e) {
    for (var el = e.target; el && el.getAttribute; el = el.parentNode) {
        var call = el.getAttribute('data-call'), hash = el.getAttribute('data-go'), search = el.getAttribute('data-search');
        if (call || hash || search) {
            e.preventDefault();
            if (call) {
                app(call);
            }
            if (hash || search) {
                go(hash || searches[search]());
            }
            return;
        }
    }
}

function list(items) {
    return items.length ? '<ul>' + items.join('') + '</ul>' : '<p id="empty">' + T('没有数据', 'Nothing found') + '</p>';
}

function find(array, test) {
    for (var i = 0; i < array.length; i++) {
        if (test(array[i])) {
            return array[i];
        }
    }
    return null;
}

function value(id) {
    var e = document.getElementById(id);
    return e ? e.value : '';
}

function home() {
    return '<h1>H5</h1>' + list([
        '<li>' + link('/ServiceLetter/filter', T('服务信函', 'Service letters')) + '</li>',
        '<li>' + link('/main/ServiceManual', T('服务手册', 'Service manuals')) + '</li>',
        '<li>' + link('/machine/ebook/filter', T('整机电子书', 'Machine e-books')) + '</li>',
        '<li>' + link('/parts/ebook/filter', T('零件电子书', 'Parts e-books')) + '</li>',
        '<li>' + link('/period/parts/list', T('定期保养零件', 'Period maintenance parts')) + '</li>'
    ]);
}

function letterFilter(p) {
    var rows = [];
    for (var i = 0; i < H5DATA.letters.length; i++) {
        var l = H5DATA.letters[i], date = (l.releaseDate || '').substring(0, 10);
        if ((!p.from || date >= p.from) && (!p.to || date <= p.to) && (!p.text || (l.publicationNo + ' ' + l.description).toLowerCase().indexOf(p.text.toLowerCase()) >= 0)) {
            rows.push('<li>' + link('/ServiceLetter/letterDetail?publicationNo=' + encodeURIComponent(l.publicationNo), l.publicationNo + ' ' + l.description) + ' <small>' + esc(date) + '</small></li>');
        }
    }
    return '<h1>' + T('服务信函', 'Service letters') + '</h1>'
        + '<p><input id="text" placeholder="' + T('关键字', 'Keyword') + '" value="' + esc(p.text) + '"> '
        + '<input id="from" type="date" value="' + esc(p.from) + '"> - <input id="to" type="date" value="' + esc(p.to) + '"> '
        + button('letters', T('查询', 'Search')) + '</p>'
        + list(rows);
}

function letter(p) {
    return find(H5DATA.letters, function (l) { return l.publicationNo === p.publicationNo; });
}

function letterDetail(p) {
    var l = letter(p);
    if (!l) {
        return '<p id="empty">' + T('信函不存在', 'No such letter') + '</p>';
    }
    var files = [];
    for (var i = 0; i < (l.files || []).length; i++) {
        var f = l.files[i], args = 'publicationNo=' + l.publicationNo + '&fileID=' + f.fileID;
        files.push('<li>' + link('/ServiceLetter/letterPDF?' + args + '&fileName=' + encodeURIComponent(f.fileName), f.fileName, args) + '</li>');
    }
    return '<h1>' + esc(l.publicationNo) + '</h1><p>' + esc(l.description) + '</p><p>' + T('发布日期', 'Released') + ': ' + esc((l.releaseDate || '').substring(0, 10)) + '</p>' + list(files);
}

function letterPdf(p) {
    var l = letter(p);
    return '<h1>' + esc(p.fileName || p.fileID) + '</h1><p>' + esc(l ? l.description : '') + '</p>'
        + '<p><a id="pdf" href="/h5/file/letter?' + esc(q({ publicationNo: p.publicationNo, fileID: p.fileID })) + '">PDF</a></p>';
}

function manualList(p) {
    // The app names a machine by its model and the first three characters of its serial number (MG-140-ABC).
    var rows = [], text = (p.text || '').toLowerCase(), prefix = '-' + (p.SelectSerialnumber || '').substring(0, 3);
    for (var i = 0; i < H5DATA.manuals.length; i++) {
        var m = H5DATA.manuals[i];
        if ((p.SelectMachine && m.machineModel !== p.SelectMachine && m.machineModel + prefix !== p.SelectMachine) || (text && m.title.toLowerCase().indexOf(text) < 0)) {
            continue;
        }
        if (m.type === 'video') {
            var url = location.protocol + '//' + location.host + '/media/' + m.media;
            rows.push('<li><a href="#" data-call="' + esc(url) + '">' + esc(m.title) + ' (' + T('视频', 'video') + ')</a></li>');
        } else {
            for (var j = 0; j < m.languages.length; j++) {
                var args = 'contentID=' + m.contentID + '&language=' + m.languages[j];
                rows.push('<li><a href="#" data-call="' + esc(args) + '">' + esc(m.title) + ' [' + esc(m.languages[j]) + ']</a></li>');
            }
        }
    }
    return '<h1>' + T('服务手册', 'Service manuals') + ' ' + esc(p.SelectMachine) + '</h1>'
        + '<p><input id="text" value="' + esc(p.text) + '"> ' + button('manuals', T('查询', 'Search')) + '</p>' + list(rows);
}

function manualInfo(p) {
    var m = find(H5DATA.manuals, function (x) { return String(x.contentID) === p.contentID; });
    return '<h1>' + esc(m ? m.title : p.contentID) + '</h1><p>' + esc(p.language) + '</p>'
        + '<p><a id="pdf" href="/h5/file/manual?' + esc(q({ contentID: p.contentID, language: p.language })) + '">PDF</a></p>';
}

function models(items) {
    var seen = {}, result = [];
    for (var i = 0; i < items.length; i++) {
        var m = items[i].machineModel || items[i].modelType;
        if (!seen[m]) {
            seen[m] = true;
            result.push(m);
        }
    }
    return result;
}

function ebookFilter(p) {
    var options = models(H5DATA.equipment).map(function (m) { return '<option' + (m === p.machineModel ? ' selected' : '') + '>' + esc(m) + '</option>'; });
    return '<h1>' + T('整机电子书', 'Machine e-books') + '</h1><p><select id="model">' + options.join('') + '</select> '
        + '<input id="serial" placeholder="' + T('序列号', 'Serial number') + '" value="' + esc(p.serialNumber) + '"> '
        + button('ebooks', T('查询', 'Search')) + '</p>';
}

function ebookList(p) {
    var rows = [];
    for (var i = 0; i < H5DATA.equipment.length; i++) {
        var e = H5DATA.equipment[i];
        if ((!p.machineModel || e.machineModel === p.machineModel) && (!p.serialNumber || e.serialNumber.toLowerCase().indexOf(p.serialNumber.toLowerCase()) >= 0)) {
            rows.push('<li>' + link('/machine/ebook/info?' + q({ machineModel: e.machineModel, serialNumber: e.serialNumber }), e.machineModel + ' ' + e.serialNumber) + '</li>');
        }
    }
    return '<h1>' + T('整机电子书', 'Machine e-books') + '</h1>' + list(rows);
}

function ebookInfo(p) {
    var book = find(H5DATA.ebooks, function (b) { return b.machineModel === p.machineModel; });
    var args = 'machineModel=' + p.machineModel + '&serialNumber=' + p.serialNumber;
    return '<h1>' + esc(book ? book.title : p.machineModel) + '</h1><p>' + esc(p.machineModel) + ' ' + esc(p.serialNumber) + '</p>'
        + (book ? '<p><a id="pdf" href="/h5/file/ebook?' + esc(args) + '">PDF</a> <button id="download" data-call="' + esc(args) + '">' + T('下载', 'Download') + '</button></p>'
            : '<p id="empty">' + T('没有电子书', 'No e-book') + '</p>');
}

function partsFilter() {
    var rows = models(H5DATA.parts).map(function (m) { return '<li>' + link('/parts/material/list?modelType=' + encodeURIComponent(m), m) + '</li>'; });
    return '<h1>' + T('零件电子书', 'Parts e-books') + '</h1>' + list(rows);
}

function partName(part) {
    return part ? T(part.cn, part.en) : '';
}

function partsList(p) {
    var rows = [];
    for (var i = 0; i < H5DATA.parts.length; i++) {
        var part = H5DATA.parts[i];
        if (!p.modelType || part.modelType === p.modelType) {
            rows.push('<tr><td>' + esc(part.materialNumber) + '</td><td>' + esc(partName(part)) + '</td></tr>');
        }
    }
    return '<h1>' + esc(p.modelType) + '</h1><table>' + rows.join('') + '</table>';
}

function periodList(p) {
    var rows = [];
    for (var i = 0; i < H5DATA.periodParts.length; i++) {
        var s = H5DATA.periodParts[i];
        if (!p.machineModel || s.machineModel === p.machineModel) {
            rows.push('<li>' + link('/period/parts/info?' + q({ machineModel: s.machineModel, interval: s.interval }), s.machineModel + ' ' + s.interval) + '</li>');
        }
    }
    return '<h1>' + T('定期保养零件', 'Period maintenance parts') + '</h1>' + list(rows);
}

function periodInfo(p) {
    var s = find(H5DATA.periodParts, function (x) { return x.machineModel === p.machineModel && x.interval === p.interval; });
    var rows = (s ? s.parts : []).map(function (x) {
        var part = find(H5DATA.parts, function (y) { return y.materialNumber === x.materialNumber; });
        return '<tr><td>' + esc(x.materialNumber) + '</td><td>' + esc(partName(part)) + '</td><td>' + esc(x.quantity) + '</td></tr>';
    });
    return '<h1>' + esc(p.machineModel) + ' ' + esc(p.interval) + '</h1><table>' + rows.join('') + '</table>';
}

function charts(p) {
    var e = find(H5DATA.equipment, function (x) { return x.serialNumber === p.serialNumber; });
    if (!e) {
        return '<p id="empty">' + T('没有数据', 'Nothing found') + '</p>';
    }
    var html = '<h1>' + esc(e.machineModel) + ' ' + esc(e.serialNumber) + '</h1>';
    if (p.type !== 'usage') {
        var rt = [];
        for (var k in (e.realtime || {})) {
            rt.push('<tr><th>' + esc(k.replace(/^eq_/, '')) + '</th><td>' + esc(e.realtime[k]) + '</td></tr>');
        }
        html += '<h2>' + T('实时数据', 'Real-time data') + '</h2><table id="realtime">' + rt.join('') + '</table>';
    }
    if (p.type !== 'realtime') {
        var max = 1, rows = [];
        for (var i = 0; i < e.usage.length; i++) {
            max = Math.max(max, e.usage[i].hours);
        }
        for (var j = 0; j < e.usage.length; j++) {
            var u = e.usage[j];
            rows.push('<tr><td>' + esc(u.date) + '</td><td>' + esc(u.hours) + ' h</td><td>' + esc(u.fuel) + ' L</td><td><div class="bar" style="width:' + Math.round(100 * u.hours / max) + 'px"></div></td></tr>');
        }
        html += '<h2>' + T('使用数据', 'Usage data') + '</h2><table id="usage">' + rows.join('') + '</table>';
    }
    return html;
}

function render() {
    var r = route();
    if (r.params.theme) {
        jsChangeAppTheme(r.params.theme);
    }
    var root = document.getElementById('app');
    if (!H5DATA) {
        root.innerHTML = '<p id="login">' + T('正在登录…', 'Signing in…') + '</p>';
        return;
    }
    var page = pages[r.path];
    root.innerHTML = page ? page[1](r.params) : '<p id="empty">404</p>';
}

render();
if (!H5DATA) {
    app('login');
}
document.addEventListener('click', onClick);
if (window.addEventListener) {
    window.addEventListener('hashchange', render);
}
