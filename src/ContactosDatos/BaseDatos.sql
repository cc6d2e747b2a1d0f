-- Base de datos de csSql para PostgreSQL: tablas y procedimientos almacenados (funciones).
-- El stand-in de SQL Server (stubs/SqlServer) pasa cada procedimiento a la función del mismo
-- nombre en minúsculas: Chat.spAccionesChat es chat.spaccioneschat y un nombre sin esquema vive
-- en public. Los parámetros de entrada llegan por nombre; un parámetro OUTPUT es la columna del
-- mismo nombre de la fila que devuelve la función. Una función SETOF refcursor da un conjunto de
-- resultados por cursor, en orden.
--
-- Acciones de los procedimientos spAcciones*: 0 inserta y devuelve la fila, 1 lista las filas
-- (las que tienen Eliminado = 0 donde la tabla tiene esa columna) y 2 actualiza la fila del ID
-- dado y la devuelve.

------------------------------------------------------------------------------------------------
-- Chat
------------------------------------------------------------------------------------------------
CREATE SCHEMA chat;

CREATE TABLE chat.salas (
    salaid serial PRIMARY KEY,
    nombre text,
    status integer,
    eliminado integer,
    clasificacionid integer
);

CREATE TABLE chat.moderadores (
    moderadorid serial PRIMARY KEY,
    nombre text,
    email text,
    nick text,
    clave text,
    maxusers integer,
    url text,
    status integer,
    eliminado integer
);

CREATE TABLE chat.usuarios (
    usuarioid serial PRIMARY KEY,
    salaid integer REFERENCES chat.salas,
    nombre text,
    activo timestamp
);

CREATE TABLE chat.chats (
    chatid serial PRIMARY KEY,
    usuarioid integer REFERENCES chat.usuarios,
    salaid integer REFERENCES chat.salas,
    fecha timestamp DEFAULT now()
);

CREATE TABLE chat.mensajes (
    mensajeid serial PRIMARY KEY,
    chatid integer REFERENCES chat.chats,
    escribe integer,
    moderadorid integer REFERENCES chat.moderadores,
    texto text,
    fecha timestamp DEFAULT clock_timestamp()
);

-- La sala del chat: su ID es el valor SalaChat de Web.config.
INSERT INTO chat.salas (nombre, status, eliminado, clasificacionid) VALUES ('General', 1, 0, 0);

CREATE FUNCTION chat.spaccionessalas(accion integer, nombre text, status integer, eliminado integer, salaid integer, clasificacionid integer)
RETURNS SETOF chat.salas LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO chat.salas AS t (nombre, status, eliminado, clasificacionid)
            VALUES (nombre, status, eliminado, clasificacionid) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM chat.salas t WHERE t.eliminado = 0 ORDER BY t.salaid;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE chat.salas AS t SET nombre = nombre, status = status, eliminado = eliminado,
            clasificacionid = clasificacionid WHERE t.salaid = salaid RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION chat.spaccionesmoderadores(accion integer, nombre text, email text, nick text, clave text, maxusers integer,
    url text, status integer, eliminado integer, moderadorid integer)
RETURNS SETOF chat.moderadores LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO chat.moderadores AS t (nombre, email, nick, clave, maxusers, url, status, eliminado)
            VALUES (nombre, email, nick, clave, maxusers, url, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM chat.moderadores t WHERE t.eliminado = 0 ORDER BY t.moderadorid;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE chat.moderadores AS t SET nombre = nombre, email = email, nick = nick, clave = clave,
            maxusers = maxusers, url = url, status = status, eliminado = eliminado
            WHERE t.moderadorid = moderadorid RETURNING t.*;
    END IF;
END $$;

-- 0 guarda un mensaje, 1 devuelve la conversación (nombre, texto, fecha) y 2 registra al
-- visitante (Texto es su nombre) en una sala activa y devuelve (UsuarioID, ChatID).
CREATE FUNCTION chat.spaccioneschat(accion integer, chatid integer, salaid integer, escribe integer, texto text,
    usuarioid integer, moderadorid integer, clasificacionid integer)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
    conjunto refcursor := 'conjunto';
    usuario integer;
    nuevo integer;
BEGIN
    IF accion = 0 THEN
        INSERT INTO chat.mensajes (chatid, escribe, moderadorid, texto)
            VALUES (chatid, escribe, CASE WHEN escribe = 1 THEN moderadorid END, texto);
    ELSIF accion = 1 THEN
        OPEN conjunto FOR
            SELECT CASE WHEN m.escribe = 1 THEN mo.nick ELSE u.nombre END AS nombre, m.texto, m.fecha
            FROM chat.mensajes m
            JOIN chat.chats c ON c.chatid = m.chatid
            JOIN chat.usuarios u ON u.usuarioid = c.usuarioid
            LEFT JOIN chat.moderadores mo ON mo.moderadorid = m.moderadorid
            WHERE m.chatid = chatid
            ORDER BY m.mensajeid;
        RETURN NEXT conjunto;
    ELSIF accion = 2 THEN
        IF EXISTS (SELECT 1 FROM chat.salas s WHERE s.salaid = salaid AND s.status = 1 AND s.eliminado = 0) THEN
            SELECT u.usuarioid INTO usuario FROM chat.usuarios u WHERE u.salaid = salaid AND u.nombre = texto;
            IF usuario IS NULL THEN
                INSERT INTO chat.usuarios AS u (salaid, nombre, activo) VALUES (salaid, texto, now())
                    RETURNING u.usuarioid INTO usuario;
            END IF;
            INSERT INTO chat.chats AS c (usuarioid, salaid) VALUES (usuario, salaid) RETURNING c.chatid INTO nuevo;
        END IF;
        OPEN conjunto FOR SELECT usuario AS usuarioid, nuevo AS chatid WHERE nuevo IS NOT NULL;
        RETURN NEXT conjunto;
    END IF;
END $$;

-- 0 marca activo ahora al visitante del chat.
CREATE FUNCTION chat.spaccionesusuarios(accion integer, chatid integer, usuarioid integer)
RETURNS void LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        UPDATE chat.usuarios u SET activo = now()
            FROM chat.chats c WHERE c.chatid = chatid AND u.usuarioid = c.usuarioid;
    END IF;
END $$;

------------------------------------------------------------------------------------------------
-- Comentarios del blog
------------------------------------------------------------------------------------------------
CREATE TABLE blogcomentarios (
    comentarioid serial PRIMARY KEY,
    blogid integer,
    nombre text,
    comentario text,
    fecha timestamp DEFAULT now(),
    aprobado boolean DEFAULT false,
    likes integer DEFAULT 0,
    nolikes integer DEFAULT 0
);

CREATE TABLE blogrespuestas (
    respuestaid serial PRIMARY KEY,
    comentarioid integer REFERENCES blogcomentarios,
    blogid integer,
    nombre text,
    comentario text,
    usuariorespondeid integer,
    pubgeneral boolean,
    fecha timestamp DEFAULT clock_timestamp(),
    aprobado boolean DEFAULT false,
    likes integer DEFAULT 0,
    nolikes integer DEFAULT 0
);

-- Quienes aprueban los comentarios: los da de alta el dueño del sitio.
CREATE TABLE blogaprobadores (
    aprobadorid serial PRIMARY KEY,
    usuario text,
    password text
);

CREATE FUNCTION spinsertablogcomentariopreg(nombre text, comentario text, blogid integer)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    INSERT INTO blogcomentarios (blogid, nombre, comentario) VALUES ($3, $1, $2) RETURNING comentarioid;
$$;

CREATE FUNCTION spinsertablogcomentarioresp(comentarioid integer, nombre text, comentario text, blogid integer,
    usuariorespondeid integer, pubgeneral boolean)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    INSERT INTO blogrespuestas (comentarioid, blogid, nombre, comentario, usuariorespondeid, pubgeneral)
        VALUES ($1, $4, $2, $3, $5, $6) RETURNING respuestaid;
$$;

-- Preguntas aprobadas y respuestas aprobadas a ellas, de un blog o de todos (blog NULL); con
-- solopublicas, solo las respuestas publicadas para todos.
CREATE FUNCTION blogcomentarioscursores(blog integer, solopublicas boolean)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE
    preguntas refcursor := 'preguntas';
    respuestas refcursor := 'respuestas';
BEGIN
    OPEN preguntas FOR
        SELECT * FROM blogcomentarios c
        WHERE c.aprobado AND (blog IS NULL OR c.blogid = blog)
        ORDER BY c.comentarioid;
    RETURN NEXT preguntas;
    OPEN respuestas FOR
        SELECT r.* FROM blogrespuestas r JOIN blogcomentarios c ON c.comentarioid = r.comentarioid
        WHERE r.aprobado AND c.aprobado AND (blog IS NULL OR c.blogid = blog) AND (NOT solopublicas OR r.pubgeneral)
        ORDER BY r.respuestaid;
    RETURN NEXT respuestas;
END $$;

CREATE FUNCTION spgetblogcomentarios()
RETURNS SETOF refcursor LANGUAGE sql AS $$
    SELECT blogcomentarioscursores(NULL, false);
$$;

CREATE FUNCTION spgetblogcomentariosbyblogid(blogid integer)
RETURNS SETOF refcursor LANGUAGE sql AS $$
    SELECT blogcomentarioscursores($1, false);
$$;

CREATE FUNCTION spgetblogcomentariosbyblogidcustom(blogid integer)
RETURNS SETOF refcursor LANGUAGE sql AS $$
    SELECT blogcomentarioscursores($1, true);
$$;

CREATE FUNCTION spgetcomentariosrespuestas(comentarioid integer)
RETURNS SETOF blogrespuestas LANGUAGE sql AS $$
    SELECT * FROM blogrespuestas r WHERE r.comentarioid = $1 AND r.aprobado ORDER BY r.fecha, r.respuestaid;
$$;

-- Pone la aprobación de la pregunta (nuevo) o de la respuesta cuando el usuario y la contraseña
-- son de un aprobador; aprobo es 1 cuando se aplicó.
CREATE FUNCTION blogaprobar(comentarioid integer, nuevo boolean, usuario text, clave text, aprobacion boolean)
RETURNS TABLE (aprobo integer) LANGUAGE plpgsql AS $$
DECLARE
    filas integer := 0;
BEGIN
    IF EXISTS (SELECT 1 FROM blogaprobadores a WHERE a.usuario = $3 AND a.password = $4) THEN
        IF nuevo THEN
            UPDATE blogcomentarios c SET aprobado = $5 WHERE c.comentarioid = $1;
        ELSE
            UPDATE blogrespuestas r SET aprobado = $5 WHERE r.respuestaid = $1;
        END IF;
        GET DIAGNOSTICS filas = ROW_COUNT;
    END IF;
    RETURN QUERY SELECT CASE WHEN filas > 0 THEN 1 ELSE 0 END;
END $$;

CREATE FUNCTION spapruebacomentario(comentarioid integer, nuevo boolean, "user" text, password text)
RETURNS TABLE (aprobo integer) LANGUAGE sql AS $$
    SELECT * FROM blogaprobar($1, $2, $3, $4, true);
$$;

CREATE FUNCTION spsinoapruebacomentario(comentarioid integer, nuevo boolean, "user" text, password text, aprobacion integer)
RETURNS TABLE (aprobo integer) LANGUAGE sql AS $$
    SELECT * FROM blogaprobar($1, $2, $3, $4, $5 = 1);
$$;

CREATE FUNCTION spinsertlikepregunta(idcomentario integer)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    UPDATE blogcomentarios c SET likes = c.likes + 1 WHERE c.comentarioid = $1 RETURNING c.likes;
$$;

CREATE FUNCTION spinsertnolikepregunta(idcomentario integer)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    UPDATE blogcomentarios c SET nolikes = c.nolikes + 1 WHERE c.comentarioid = $1 RETURNING c.nolikes;
$$;

CREATE FUNCTION spinsertlikerespuesta(idcomentario integer)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    UPDATE blogrespuestas r SET likes = r.likes + 1 WHERE r.respuestaid = $1 RETURNING r.likes;
$$;

CREATE FUNCTION spinsertnolikerespuesta(idcomentario integer)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    UPDATE blogrespuestas r SET nolikes = r.nolikes + 1 WHERE r.respuestaid = $1 RETURNING r.nolikes;
$$;

------------------------------------------------------------------------------------------------
-- Formularios de los sitios
------------------------------------------------------------------------------------------------
CREATE TABLE correos (
    id serial PRIMARY KEY,
    nombre text,
    email text,
    asunto text,
    paginaorigen text,
    comentarios text,
    fecha timestamp DEFAULT now()
);

CREATE FUNCTION storedproceduredinsertadatos(nombre text, email text, asunto text, paginaorigen text, comentarios text)
RETURNS SETOF correos LANGUAGE sql AS $$
    INSERT INTO correos (nombre, email, asunto, paginaorigen, comentarios) VALUES ($1, $2, $3, $4, $5) RETURNING *;
$$;

-- Catálogo e imágenes de promociones: los llena el dueño del sitio.
CREATE TABLE catalogoproductos (
    id serial PRIMARY KEY,
    nombre text,
    descripcion text,
    palabrasrelacionadas text,
    imagen text
);

CREATE FUNCTION consultarcatalogoproductos(palabrarelacionada text)
RETURNS SETOF catalogoproductos LANGUAGE sql AS $$
    SELECT * FROM catalogoproductos p
    WHERE strpos(lower(p.nombre), lower($1)) > 0 OR strpos(lower(p.palabrasrelacionadas), lower($1)) > 0
    ORDER BY p.id;
$$;

CREATE TABLE imgpromos (
    id serial PRIMARY KEY,
    imagen text,
    url text,
    orden integer,
    activo boolean
);

CREATE FUNCTION spgetimgpromoalratorclub()
RETURNS SETOF imgpromos LANGUAGE sql AS $$
    SELECT * FROM imgpromos i WHERE i.activo ORDER BY i.orden, i.id;
$$;

CREATE TABLE contactos (
    id serial PRIMARY KEY,
    nombre text,
    apellidos text,
    email text,
    telefono text,
    asunto text,
    mensaje text,
    pagina text,
    fecha timestamp DEFAULT now()
);

CREATE FUNCTION spinsertacontacto(nombre text, apellidos text, email text, telefono text, asunto text, mensaje text, pagina text)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    INSERT INTO contactos (nombre, apellidos, email, telefono, asunto, mensaje, pagina)
        VALUES ($1, $2, $3, $4, $5, $6, $7) RETURNING contactos.id;
$$;

-- Estados y municipios: los llena el dueño del sitio.
CREATE TABLE estados (
    id serial PRIMARY KEY,
    nombre text
);

CREATE TABLE municipios (
    id serial PRIMARY KEY,
    estadoid integer REFERENCES estados,
    nombre text
);

CREATE FUNCTION consultarestados()
RETURNS TABLE (id integer, nombre text) LANGUAGE sql AS $$
    SELECT e.id, e.nombre FROM estados e ORDER BY e.nombre;
$$;

CREATE FUNCTION consultarmunicipios(estado text)
RETURNS TABLE (id integer, nombre text) LANGUAGE sql AS $$
    SELECT m.id, m.nombre FROM municipios m JOIN estados e ON e.id = m.estadoid WHERE e.nombre = $1 ORDER BY m.nombre;
$$;

CREATE SEQUENCE codigosbarra;

CREATE TABLE pacientes (
    id serial PRIMARY KEY,
    nombre text,
    apellidopaterno text,
    apellidomaterno text,
    email text,
    edad integer,
    sexo text,
    telefono text,
    tipotelefono text,
    entidadfederativa text,
    medioinformacion text,
    origencaptura text,
    municipio text,
    codigobarra text UNIQUE,
    fecha timestamp DEFAULT now()
);

-- Registra al paciente con un código de barras nuevo; un email ya registrado no registra nada.
CREATE FUNCTION guardarregistropaciente(nombre text, apellidopaterno text, apellidomaterno text, email text, edad integer,
    sexo text, telefono text, tipotelefono text, entidadfederativa text, medioinformacion text, origencaptura text, municipio text)
RETURNS TABLE (codigo_barra_generado text) LANGUAGE sql AS $$
    INSERT INTO pacientes (nombre, apellidopaterno, apellidomaterno, email, edad, sexo, telefono, tipotelefono,
        entidadfederativa, medioinformacion, origencaptura, municipio, codigobarra)
    SELECT $1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, lpad(nextval('codigosbarra')::text, 12, '0')
    WHERE NOT EXISTS (SELECT 1 FROM pacientes p WHERE lower(p.email) = lower($4))
    RETURNING codigobarra;
$$;

------------------------------------------------------------------------------------------------
-- Boletín
------------------------------------------------------------------------------------------------
CREATE SCHEMA boletin;

CREATE TABLE boletin.rubros (id serial PRIMARY KEY, nombre text, clave text, status integer, eliminado integer);
CREATE TABLE boletin.clavesredireccion (id serial PRIMARY KEY, url text, clave text, status integer, eliminado integer);
CREATE TABLE boletin.previews (id serial PRIMARY KEY, nombre text, archivo text, status integer, eliminado integer);
CREATE TABLE boletin.html (id serial PRIMARY KEY, nombre text, archivo text, status integer, eliminado integer);
CREATE TABLE boletin.tipos (id serial PRIMARY KEY, nombre text, clave text, status integer, eliminado integer);
CREATE TABLE boletin.entidades (id serial PRIMARY KEY, paisid integer, entidadid integer, entidad text, status integer, eliminado integer);
CREATE TABLE boletin.boletines (
    id serial PRIMARY KEY,
    paisid integer,
    asunto text,
    fechaenvio timestamp,
    htmlid integer,
    previewid integer,
    edadinicial integer,
    edadfinal integer,
    status integer,
    eliminado integer
);
CREATE TABLE boletin.entidadesboletin (id serial PRIMARY KEY, boletinid integer REFERENCES boletin.boletines, entidadid integer, status integer);
CREATE TABLE boletin.rubrosboletin (id serial PRIMARY KEY, boletinid integer REFERENCES boletin.boletines, rubroid integer, status integer);
CREATE TABLE boletin.tiposboletin (id serial PRIMARY KEY, boletinid integer REFERENCES boletin.boletines, tipoid integer, status integer, consecutivo integer);
CREATE TABLE boletin.sexosboletin (
    id serial PRIMARY KEY,
    boletinid integer REFERENCES boletin.boletines,
    masculino integer,
    statusm integer,
    femenino integer,
    statusf integer
);
CREATE TABLE boletin.historico (id serial PRIMARY KEY, boletinid integer REFERENCES boletin.boletines, fecha timestamp DEFAULT clock_timestamp());

-- Suscriptores: los llena el dueño del sitio. Sexo es M o F; Diabetes es 1 o 0.
CREATE TABLE boletin.suscriptores (
    id serial PRIMARY KEY,
    nombre text,
    email text,
    entidadid integer,
    rubroid integer,
    sexo text,
    diabetes integer,
    edad integer
);

CREATE FUNCTION boletin.spaccionesrubros(accion integer, nombre text, clave text, status integer, eliminado integer, id integer)
RETURNS SETOF boletin.rubros LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.rubros AS t (nombre, clave, status, eliminado)
            VALUES (nombre, clave, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.rubros t WHERE t.eliminado = 0 ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.rubros AS t SET nombre = nombre, clave = clave, status = status, eliminado = eliminado
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionesclaveredireccion(accion integer, url text, clave text, status integer, eliminado integer, id integer)
RETURNS SETOF boletin.clavesredireccion LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.clavesredireccion AS t (url, clave, status, eliminado)
            VALUES (url, clave, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.clavesredireccion t WHERE t.eliminado = 0 ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.clavesredireccion AS t SET url = url, clave = clave, status = status, eliminado = eliminado
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionespreviews(accion integer, nombre text, archivo text, status integer, eliminado integer, id integer)
RETURNS SETOF boletin.previews LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.previews AS t (nombre, archivo, status, eliminado)
            VALUES (nombre, archivo, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.previews t WHERE t.eliminado = 0 ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.previews AS t SET nombre = nombre, archivo = archivo, status = status, eliminado = eliminado
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccioneshtml(accion integer, nombre text, archivo text, status integer, eliminado integer, id integer)
RETURNS SETOF boletin.html LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.html AS t (nombre, archivo, status, eliminado)
            VALUES (nombre, archivo, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.html t WHERE t.eliminado = 0 ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.html AS t SET nombre = nombre, archivo = archivo, status = status, eliminado = eliminado
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionestipo(accion integer, nombre text, clave text, status integer, eliminado integer, id integer)
RETURNS SETOF boletin.tipos LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.tipos AS t (nombre, clave, status, eliminado)
            VALUES (nombre, clave, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.tipos t WHERE t.eliminado = 0 ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.tipos AS t SET nombre = nombre, clave = clave, status = status, eliminado = eliminado
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionesentidad(accion integer, paisid integer, entidadid integer, entidad text, status integer,
    eliminado integer, id integer)
RETURNS SETOF boletin.entidades LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.entidades AS t (paisid, entidadid, entidad, status, eliminado)
            VALUES (paisid, entidadid, entidad, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.entidades t WHERE t.eliminado = 0 ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.entidades AS t SET paisid = paisid, entidadid = entidadid, entidad = entidad,
            status = status, eliminado = eliminado WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionesboletin(accion integer, paisid integer, asunto text, fechaenvio timestamp, htmlid integer,
    previewid integer, edadinicial integer, edadfinal integer, status integer, eliminado integer, id integer)
RETURNS SETOF boletin.boletines LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.boletines AS t (paisid, asunto, fechaenvio, htmlid, previewid, edadinicial, edadfinal, status, eliminado)
            VALUES (paisid, asunto, fechaenvio, htmlid, previewid, edadinicial, edadfinal, status, eliminado) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.boletines t WHERE t.eliminado = 0 ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.boletines AS t SET paisid = paisid, asunto = asunto, fechaenvio = fechaenvio, htmlid = htmlid,
            previewid = previewid, edadinicial = edadinicial, edadfinal = edadfinal, status = status, eliminado = eliminado
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionesentidadboletin(accion integer, boletinid integer, entidadid integer, status integer, id integer)
RETURNS SETOF boletin.entidadesboletin LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.entidadesboletin AS t (boletinid, entidadid, status)
            VALUES (boletinid, entidadid, status) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.entidadesboletin t WHERE t.boletinid = boletinid ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.entidadesboletin AS t SET boletinid = boletinid, entidadid = entidadid, status = status
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionesrubroboletin(accion integer, boletinid integer, rubroid integer, status integer, id integer)
RETURNS SETOF boletin.rubrosboletin LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.rubrosboletin AS t (boletinid, rubroid, status)
            VALUES (boletinid, rubroid, status) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.rubrosboletin t WHERE t.boletinid = boletinid ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.rubrosboletin AS t SET boletinid = boletinid, rubroid = rubroid, status = status
            WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionestipoboletin(accion integer, boletinid integer, tipoid integer, status integer, id integer,
    consecutivo integer)
RETURNS SETOF boletin.tiposboletin LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.tiposboletin AS t (boletinid, tipoid, status, consecutivo)
            VALUES (boletinid, tipoid, status, consecutivo) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.tiposboletin t WHERE t.boletinid = boletinid ORDER BY t.consecutivo, t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.tiposboletin AS t SET boletinid = boletinid, tipoid = tipoid, status = status,
            consecutivo = consecutivo WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

CREATE FUNCTION boletin.spaccionessexoboletin(accion integer, boletinid integer, masculino integer, statusm integer,
    femenino integer, statusf integer, id integer)
RETURNS SETOF boletin.sexosboletin LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.sexosboletin AS t (boletinid, masculino, statusm, femenino, statusf)
            VALUES (boletinid, masculino, statusm, femenino, statusf) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.sexosboletin t WHERE t.boletinid = boletinid ORDER BY t.id;
    ELSIF accion = 2 THEN
        RETURN QUERY UPDATE boletin.sexosboletin AS t SET boletinid = boletinid, masculino = masculino, statusm = statusm,
            femenino = femenino, statusf = statusf WHERE t.id = id RETURNING t.*;
    END IF;
END $$;

-- 0 registra un envío del boletín ahora y 1 lista sus envíos.
CREATE FUNCTION boletin.spaccioneshistorico(accion integer, boletinid integer)
RETURNS SETOF boletin.historico LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    IF accion = 0 THEN
        RETURN QUERY INSERT INTO boletin.historico AS t (boletinid) VALUES (boletinid) RETURNING t.*;
    ELSIF accion = 1 THEN
        RETURN QUERY SELECT * FROM boletin.historico t WHERE t.boletinid = boletinid ORDER BY t.fecha, t.id;
    END IF;
END $$;

-- Los valores de una lista separada por comas, sin espacios y en mayúsculas.
CREATE FUNCTION boletin.lista(lista text)
RETURNS SETOF text LANGUAGE sql AS $$
    SELECT upper(trim(x)) FROM unnest(string_to_array($1, ',')) x;
$$;

-- Suscriptores a quienes enviar: Estados, Rubros y Sexo son listas separadas por comas.
CREATE FUNCTION boletin.spaccionesenvioboletin(estados text, rubros text, sexo text, diabetes integer, edadinicial integer, edadfinal integer)
RETURNS TABLE (nombre text, email text, entidadid integer, rubroid integer, edad integer)
LANGUAGE sql AS $$
    SELECT s.nombre, s.email, s.entidadid, s.rubroid, s.edad
    FROM boletin.suscriptores s
    WHERE s.entidadid::text IN (SELECT boletin.lista($1))
      AND s.rubroid::text IN (SELECT boletin.lista($2))
      AND upper(s.sexo) IN (SELECT boletin.lista($3))
      AND ($4 = 0 OR s.diabetes = 1)
      AND s.edad BETWEEN $5 AND $6
    ORDER BY s.id;
$$;
