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
